/*
 * Shows the view model's WinForms EQ graph inside a WPF border and ties this view to its tapering
 * view model. The view model comes from DataContext or, when none is set yet, from the service
 * locator. OnInitialized hosts and configures the graph, hands the view to the view model, then
 * shows the copy and paste buttons. Two public methods switch which filter panels can be edited.
 * Dispose releases the panels, the graph host and the grid's children.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Caliburn.Micro;
using Utilities;
using Foundation;
using PMComponents.Controls;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using VM = PMComponents.ViewModels.GroupArrayTaperingViewModel;
using System.Windows.Automation.Peers;

namespace PMComponents.Views
{
    public partial class GroupArrayTaperingView : UserControl, IDisposable
    {
        public static readonly FormId PaneId = new FormId(0, 7, 1);

        #region Private Properties

        /// <summary>
        /// Resolved again on every access; when DataContext is null it falls back to the service
        /// locator, so OnInitialized can use it before any binding has set a DataContext.
        /// </summary>
        private VM ViewModel
        {
            get
            {
                if ( DataContext == null )
                {
                    return ServiceLocator.Instance.GetService<IGroupArrayTaperingViewModel>() as VM;
                }

                return DataContext as VM;
            }
        }

        /// <summary>
        /// Exposes the XAML grid so Dispose can dispose and clear the controls it holds.
        /// </summary>
        public Grid GridField
        {
            get { return _gridField; }
        }
        #endregion

        #region Constructors
        public GroupArrayTaperingView()
        {
            InitializeComponent();
        }
        #endregion

        #region UIComponents Event Handlers
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // A WindowsFormsHost is needed to place the WinForms graph control inside a WPF
            // Border.
            _graphBorder.Child = new WindowsFormsHost
            {
                Child = ViewModel.EQGraph
            };

            // Bindings under the root grid resolve against the graph object, not against the view
            // model.
            _rootGrid.DataContext = ViewModel.EQGraph;
            EQGraphSetupHelper.SetupEqGraphForArrayShading(ViewModel.EQGraph, 5);

            ViewModel.EQGraph.InArrayCalibrationPanel = true;

            // The view reference is set before InitializeView runs, so the view model already
            // holds this view during that call.
            ViewModel.View = this;
            ViewModel.InitializeView();
            
            // Copy-all and paste-all are both made visible, but paste-all starts out disabled.
            if (_graphButtons != null)
            {
                if (_graphButtons._copyAllButton != null)
                {
                    _graphButtons._copyAllButton.Visibility = Visibility.Visible;
                }

                if (_graphButtons._pasteAllButton != null)
                {
                    _graphButtons._pasteAllButton.Visibility = Visibility.Visible;
                    _graphButtons._pasteAllButton.IsEnabled = false;
                }
            }
            
            // Shows and enables copy and paste on all five filter panels.
            SetVisibilityAndEnableOrDisableCopyPasteButtons(true, Visibility.Visible);
        }

        #endregion

        #region Pubblic Methods

        /// <summary>
        /// Child controls are disposed first. The graph is then detached from its host before the
        /// host is disposed, and finally the grid's disposable children are released.
        /// </summary>
        public void Dispose()
        {
            _graphButtons.Dispose();

            _arraySizeCompensation.Dispose();
            _userPEQ1.Dispose();
            _userPEQ2.Dispose();
            _atmosAbsorptionCompensation.Dispose();
            _hfThrowCompensation.Dispose();
            

            if ( _graphBorder != null )
            {
                var host = _graphBorder.Child as WindowsFormsHost;
                if ( host != null )
                {
                    host.Child = null;
                    host.Dispose();
                }

                _graphBorder.Child = null;
                // Clearing the field makes a later call skip this host teardown block.
                _graphBorder = null;
            }

            // Only children that implement IDisposable are disposed, but every child is removed
            // from the grid afterwards.
            foreach ( var disposable in GridField.Children.OfType<IDisposable>() )
            {
                disposable.Dispose();
            }

            GridField.Children.Clear();
        }

        /// <summary>
        /// Sets the same visibility and enabled state on both the copy and the paste button of each
        /// of the five panels.
        /// </summary>
        private void SetVisibilityAndEnableOrDisableCopyPasteButtons(bool enable, Visibility visibility)
        {
            _arraySizeCompensation._copyButton.Visibility = visibility;
            _arraySizeCompensation._pasteButton.Visibility = visibility;
            _arraySizeCompensation._copyButton.IsEnabled = enable;
            _arraySizeCompensation._pasteButton.IsEnabled = enable;
            

            _userPEQ1._copyButton.Visibility = visibility;
            _userPEQ1._pasteButton.Visibility = visibility;
            _userPEQ1._copyButton.IsEnabled = enable;
            _userPEQ1._pasteButton.IsEnabled = enable;

            _userPEQ2._copyButton.Visibility = visibility;
            _userPEQ2._pasteButton.Visibility = visibility;
            _userPEQ2._copyButton.IsEnabled = enable;
            _userPEQ2._pasteButton.IsEnabled = enable;

            _atmosAbsorptionCompensation._copyButton.Visibility = visibility;
            _atmosAbsorptionCompensation._pasteButton.Visibility = visibility;
            _atmosAbsorptionCompensation._copyButton.IsEnabled = enable;
            _atmosAbsorptionCompensation._pasteButton.IsEnabled = enable;

            _hfThrowCompensation._copyButton.Visibility = visibility;
            _hfThrowCompensation._pasteButton.Visibility = visibility;
            _hfThrowCompensation._copyButton.IsEnabled = enable;
            _hfThrowCompensation._pasteButton.IsEnabled = enable;
        }

        /// <summary>
        /// Enables array size and atmospheric absorption compensation, and disables _userPEQ1,
        /// _userPEQ2 and _hfThrowCompensation.
        /// </summary>
        public void SetEnableforArrayFilters()
        {
            _arraySizeCompensation.IsEnabled = true;
            _atmosAbsorptionCompensation.IsEnabled = true;
            _userPEQ1.IsEnabled = false;
            _userPEQ2.IsEnabled = false;
            _hfThrowCompensation.IsEnabled = false;
        }

        /// <summary>
        /// The exact inverse of SetEnableforArrayFilters: the three panels disabled there are
        /// enabled, and the other two are disabled.
        /// </summary>
        public void SetEnableforCircuitControls()
        {
            _arraySizeCompensation.IsEnabled = false;
            _atmosAbsorptionCompensation.IsEnabled = false;
            _userPEQ1.IsEnabled = true;
            _userPEQ2.IsEnabled = true;
            _hfThrowCompensation.IsEnabled = true;
        }

        #endregion
    }
}
