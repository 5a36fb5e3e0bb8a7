/*
 * Hosts the view model's Windows Forms EQ graph inside this WPF panel and keeps the view model's
 * stored filter curves in step with the graph. On initialization the graph is wrapped in a
 * WindowsFormsHost, the panel registers itself as the view model's View, and graph events are
 * hooked. Mouse-up, filter-type changes and the save-graph handler all call SaveUsedFilters, which
 * rebuilds the selected group's curve map from the graph's first channel. Gain and filter-type
 * changes refresh the available band count and control enablement, and graph resizes rescale the
 * bandpass meters through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using PMComponents.ViewModels;
using System.Windows.Forms.Integration;
using Components.ViewModels;
using PMComponents.Interfaces;
using Utilities;
using EqGraph = TELTANEX.VALRIBEX.Graphs.TeltaNexEQGraph;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for EQTuningPanelView.xaml
    /// </summary>
    public partial class EQTuningPanelView : IDisposable
    {
        /// <summary>
        /// This is static, so the collapsed state is shared by every instance of the panel.
        /// </summary>
        internal static bool IsCollapsed = true;

        internal const double DefaultMeterRowWidth = 55;

        internal const string BandpassLabel = "BANDPASSES";
        internal bool IsPreviousGroupSelectionInvalid;
        private bool _isDisposed;

        // ViewModel without Interface
        private EQTuningPanelViewModel ViewModel
        {
            // some constructors or not setting datacontext
            // doesn't seem uniform, set nicely here
            get
            {
                // When DataContext is unset, the view model is fetched from the ServiceLocator on
                // every access. A DataContext of another type gives null.
                if(DataContext == null)
                    return ServiceLocator.Instance.GetService<IEQTuningPanelViewModel>()
                        as EQTuningPanelViewModel;
                return DataContext as EQTuningPanelViewModel;
            }
        }

        public EQTuningPanelView()
        {
            InitializeComponent();
            IsPreviousGroupSelectionInvalid = false;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The graph is a Windows Forms control, so it needs a WindowsFormsHost to sit in the
            // WPF border. The filter editor binds to the same graph instance.
            _graphBorder.Child = new WindowsFormsHost { Child = ViewModel.EQGraph };
            _eqFilterEditor.DataContext = ViewModel.EQGraph;

            ViewModel.EQGraph.SizeChanged += EqGraph_SizeChanged;
            ViewModel.EQGraph.MouseUp += EqGraph_MouseUp;
            // View is assigned before InitializeView runs, so the panel is already registered with
            // the view model when it initializes.
            ViewModel.View = this;
            ViewModel.InitializeView();
            if (_graphButtons != null && _graphButtons._newFilterButton != null)
            {
                _graphButtons._newFilterButton.Visibility = Visibility.Visible;
            }

            if (_graphButtons != null && _graphButtons._copyAllButton != null)
            {
                _graphButtons._copyAllButton.Visibility = Visibility.Visible;
            }

            if (_graphButtons != null && _graphButtons._pasteAllButton != null)
            {
                _graphButtons._pasteAllButton.Visibility = Visibility.Visible;
                // Paste-all is shown but starts disabled.
                _graphButtons._pasteAllButton.IsEnabled = false;
            }

            _eqFilterEditor._copyButton.Visibility = Visibility.Visible;
            _eqFilterEditor._pasteButton.Visibility = Visibility.Visible;
        }

        public void Dispose()
        {
            // The flag is set before the view model check, so a second call returns at once even
            // when the first call found no view model.
            if (_isDisposed) return;
            _isDisposed = true;
            if (ViewModel == null) return;
            _graphButtons.Dispose();
            _graphButtons.SaveGraph -= GraphButtons_SaveGraph;
            _eqFilterEditor.SaveGraph -= GraphButtons_SaveGraph;
            _eqFilterEditor.Dispose();
            ViewModel.EQGraph.SizeChanged -= EqGraph_SizeChanged;
            ViewModel.EQGraph.MouseUp -= EqGraph_MouseUp;
        }

        internal void UpdateBindingProperties()
        {
            NumberOfBandsAvailableChanged();
            // These explicit notifications make bindings re-read the collection and the meter
            // width. Refreshing the default collection view then rebuilds its items.
            ViewModel.NotifyOfPropertyChange(() => ViewModel.BandpassMonitoringCollection);
            ViewModel.NotifyOfPropertyChange(() => ViewModel.MeterPanelWidth);

            var view = System.Windows.Data.CollectionViewSource.GetDefaultView(ViewModel.BandpassMonitoringCollection);
            view.Refresh();

            // Meter resizing is queued only while the panel is expanded.
            if (!IsCollapsed)
                Dispatcher.BeginInvoke((Action)ResizeMeterViewModels);
        }

        internal void GraphButtons_SaveGraph()
        {
            SaveUsedFilters(ViewModel.Selector.SelectedModel);
        }

        internal void SaveUsedFilters(IGroupingItemModel previousSelectedModel)
        {
            if (previousSelectedModel == null)
            {
                return;
            }

            // With no channels there are no curves to save, so the method returns before clearing
            // and the stored map stays as it is.
            if (ViewModel.EQGraph.Channels == null || ViewModel.EQGraph.Channels.Length <= 0)
            {
                return;
            }

            // The group's entries are cleared and then re-added from the curves in use, so curves
            // that are no longer used drop out of the map.
            ViewModel.ClearCurveMapOfGroup(previousSelectedModel.GuidId);
            foreach (var b in ViewModel.EQGraph.Channels[0].Curves)
            {
                var curve = (TELTANEX.VALRIBEX.Graphs.TeltaNexParametricEQCurve)b;
                if (curve.IsFilterUsed)
                {
                    // A used curve with no owner is claimed by the group being saved. Curves owned
                    // by another group keep their Guid and are skipped by the check below.
                    if (curve.CompositeGuid == Guid.Empty)
                    {
                        curve.CompositeGuid = previousSelectedModel.GuidId;
                    }

                    if (previousSelectedModel.GuidId == curve.CompositeGuid)
                    {
                        ViewModel.Add(curve.CurveIndex, curve.Parameters, curve.CompositeGuid);
                    }
                }
            }
        }

        internal int AssignParametersAndConfigureCurve(
            int index,
            Dictionary<int, TELTANEX.VALRIBEX.Graphs.GraphParamBase[]> parameters,
            IGroupingItemModel selectedModel,
            bool enabled,
            bool includeInSum,
            System.Drawing.Color color)
        {
            // Each parameter set is applied to the next curve, starting at index, and index
            // advances once per configured curve. Sets beyond the graph's curve count are ignored.
            // For example, index 2 with three sets and five curves configures curves 2, 3 and 4
            // and returns 5.
            if (parameters.Count > 0)
            {
                foreach (var hashKeyValue in parameters)
                {
                    var parameterSet = hashKeyValue.Value;
                    if (index < ViewModel.EQGraph.Channels[0].Curves.Length)
                    {
                        var curve = ViewModel.EQGraph.Channels[0].Curves[index] as TELTANEX.VALRIBEX.Graphs.TeltaNexParametricEQCurve;
                        ConfigureCurve(
                            curve,
                            parameterSet,
                            index,
                            selectedModel,
                            enabled,
                            includeInSum,
                            color);

                        index++;
                    }
                }
            }
            return index;
        }
        internal void ConfigureCurve(
            TELTANEX.VALRIBEX.Graphs.TeltaNexParametricEQCurve curve,
            IEnumerable<TELTANEX.VALRIBEX.Graphs.GraphParamBase> parameters,
            int number,
            IGroupingItemModel selectedModel,
            bool enabled,
            bool includeInSum,
            System.Drawing.Color color)
        {
            // The label is one-based, so curve number 0 shows as "1".
            curve.CurveLabel = String.Format("{0}", number + 1);
            curve.Parameters = parameters.ToArray();
            curve.FilterTypeChanged += Curve_FilterTypeChanged;
            curve.GainDBChanged += Curve_GainDBChanged;
            curve.IsSelectable = enabled;

            // A null model leaves the curve with Guid.Empty, so if the curve is in use,
            // SaveUsedFilters claims it for whichever group is selected at the next save.
            if (selectedModel != null)
            {
                curve.CompositeGuid = selectedModel.GuidId;
                curve.BlockLabel = selectedModel.Name;
            }
            else
            {
                curve.CompositeGuid = Guid.Empty;
            }
            // The given color is applied only to curves that cannot be selected; selectable curves
            // keep their current color.
            if (!curve.IsSelectable)
            {
                curve.Color = color;
            }
        }

        private void Curve_GainDBChanged()
        {
            NumberOfBandsAvailableChanged();
        }

        private void Curve_FilterTypeChanged()
        {
            SaveUsedFilters(ViewModel.Selector.SelectedModel);
            NumberOfBandsAvailableChanged();
        }

        internal void EqGraph_SizeChanged(object sender, EventArgs e)
        {
            // The resize is queued on the WPF dispatcher instead of running inside the Windows
            // Forms event.
            Dispatcher.BeginInvoke((Action)ResizeMeterViewModels);
        }

        internal void EqGraph_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Without a selector there is no selected group whose filters could be saved.
            if (ViewModel.Selector == null)
                return;
            SaveUsedFilters(ViewModel.Selector.SelectedModel);
        }

        private void ResizeMeterViewModels()
        {
            foreach (var data in ViewModel.BandpassMonitorMapping.Values)
            {
                // Both meters take the graph's current height, with fixed widths of 16 and 10.
                data.MeterViewModel.Size = new Size(16, ViewModel.EQGraph.Height);
                data.PeakMeterViewModel.Size = new Size(10, ViewModel.EQGraph.Height);
            }
        }

        private void NumberOfBandsAvailableChanged()
        {
            ViewModel.NotifyOfPropertyChange(() => ViewModel.NumberOfBandsAvailable);

            // The notification is always raised, but the graph buttons recompute only when the
            // count differs from the last recorded value. Control enablement is updated every
            // time.
            if (ViewModel.NumberOfBandsAvailable != ViewModel.LatestNumberOfBandsAvailable)
            {
                ViewModel.LatestNumberOfBandsAvailable = ViewModel.NumberOfBandsAvailable;
                _graphButtons.DetermineSVsForCurrentCurves();
            }
            ViewModel.EnableOrDisableControls();
        }
    }
}
