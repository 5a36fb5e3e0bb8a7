/*
 * A WPF control that edits one EQ filter curve's bypass, type, frequency, gain, Q and slope, and
 * deletes, copies and pastes curves on a TeltaNexEQGraph. The constructor builds the view models,
 * and OnApplyTemplate styles them, binds them to the named child controls and takes the graph from
 * DataContext. A positive EditingFilterNumber fixes the editor to one curve of channel 0; zero
 * makes it follow the graph's selection events instead. AttachFilterControls turns a curve's
 * PEQ_Params into state variable item lists for the view models and remembers the curve, so a
 * global Q/bandwidth toggle can rebind it. Button actions change curves on the graph, then raise
 * SaveGraph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TELTANEX.VALRIBEX.Graphs;
using Components.ViewModels;

namespace PMComponents.Controls
{
    /// <summary>
    /// Interaction logic for EqFilterEditor.xaml
    /// </summary>
    public partial class EqFilterEditor : UserControl, IDisposable
    {
        /// <summary>
        /// Count of shadow state variable indexes that PasteCurve refreshes, with indexes 0 through
        /// 5 passed to UpdateShadowSVs.
        /// </summary>
        private const UInt16 CURVE_PARAM_COUNT = 6;
        /// <summary>
        /// Filter type display strings that set IsEditingQ; List.Contains compares them exactly and
        /// case-sensitively against the selected type's Display.
        /// </summary>
        private static readonly List<string> QEditableFilterTypes = new List<string>() { "Parametric EQ", "LP EQ", "HP EQ" };
        /// <summary>
        /// Filter type display strings that set IsEditingSlope, matched the same way as the Q list.
        /// </summary>
        private static readonly List<string> SlopeEditableFilterTypes = new List<string>() { "LP Shelf EQ", "HP Shelf EQ" };

        /// <summary>
        /// Static, so every editor instance shares this one brush for its spinner text.
        /// </summary>
        private static readonly SolidColorBrush ForegroundBrush = new SolidColorBrush(Color.FromArgb(255, 208, 208, 208));

        /// <summary>
        /// Zero means the editor follows the graph's selected curve; a value N above zero fixes it
        /// to curve N - 1 of channel 0.
        /// </summary>
        public static readonly DependencyProperty EditingFilterNumberProperty = DependencyProperty.Register("EditingFilterNumber", typeof(int), typeof(EqFilterEditor), new PropertyMetadata(0));
        /// <summary>
        /// Recomputed whenever the selected filter type changes; the defaults of true for Q and
        /// false for slope apply until the first type is selected.
        /// </summary>
        public static readonly DependencyProperty IsEditingQProperty = DependencyProperty.Register("IsEditingQ", typeof(bool), typeof(EqFilterEditor), new PropertyMetadata(true));
        public static readonly DependencyProperty IsEditingSlopeProperty = DependencyProperty.Register("IsEditingSlope", typeof(bool), typeof(EqFilterEditor), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowLabelsProperty = DependencyProperty.Register("ShowLabels", typeof(bool), typeof(EqFilterEditor), new PropertyMetadata(true));
        /// <summary>
        /// Read once when the template is applied and copied into new brushes, so later changes do
        /// not reach the view models.
        /// </summary>
        public static readonly DependencyProperty FilterBackgroundProperty = DependencyProperty.Register("FilterBackground", typeof(Color), typeof(EqFilterEditor), new PropertyMetadata(Color.FromRgb(71, 71, 71)));
        public static readonly DependencyProperty FilterForegroundProperty = DependencyProperty.Register("FilterForeground", typeof(Color), typeof(EqFilterEditor), new PropertyMetadata(Colors.White));
        /// <summary>
        /// Holds "BW" or "Q", set by ConvertingQBandwidth; the label binds to it with this control
        /// as its DataContext.
        /// </summary>
        public static readonly DependencyProperty QBandwidthLabelProperty = DependencyProperty.Register("QBandwidthLabel", typeof(string), typeof(EqFilterEditor), new PropertyMetadata());

        private TeltaNexEQGraph _eqGraph;
        private QButtonViewModel _bypassViewModel;
        private QListViewModel _typeViewModel;
        private QSpinnerViewModel _frequencyViewModel;
        private QSpinnerViewModel _gainViewModel;
        private QSpinnerViewModel _qViewModel;
        private QSpinnerViewModel _slopeViewModel;
        private QButtonViewModel _deleteViewModel;
        private QButtonViewModel _copyViewModel;
        private QButtonViewModel _pasteViewModel;

        /// <summary>
        /// The curve most recently bound, kept so ConvertingQBandwidth can rebind the same curve
        /// after the mode flips.
        /// </summary>
        private TeltaNexEQCurve _lastCurve;

        /// <summary>
        /// Stays null until SetFilterTypeFilters runs; once set, paste checks use this list in
        /// place of the type view model's items.
        /// </summary>
        private List<object> _filterTypeFilters;

        /// <summary>
        /// Raised after delete, after a successful copy or paste, and on left mouse button release.
        /// </summary>
        public event Action SaveGraph;

        /// <summary>
        /// The view models exist from here, before the template applies, so the static and public
        /// setters below can run early. Paste stays disabled until a copy succeeds, and copy and
        /// paste start hidden.
        /// </summary>
        public EqFilterEditor()
        {
            InitializeComponent();
            InitializeViewModels();
            CanPasteFilterType = true;
            _pasteButton.IsEnabled = false;
            _copyButton.Visibility = System.Windows.Visibility.Collapsed;
            _pasteButton.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Each view model wraps its own new model. The Q spinner alone is flagged IsQBW.
        /// </summary>
        private void InitializeViewModels()
        {
            _bypassViewModel = new QButtonViewModel(new Components.QMultiParameterModel());
            _typeViewModel = new QListViewModel(new Components.QMultiParameterModel());
            _frequencyViewModel = new QSpinnerViewModel(new Components.QSubrangedModel());
            _gainViewModel = new QSpinnerViewModel(new Components.QSubrangedModel());
            _qViewModel = new QSpinnerViewModel(new Components.QSubrangedModel());
            _qViewModel.IsQBW = true;
            _slopeViewModel = new QSpinnerViewModel(new Components.QSubrangedModel());
            _deleteViewModel = new QButtonViewModel(new Components.QMultiParameterModel());
            _copyViewModel = new QButtonViewModel(new Components.QMultiParameterModel());
            _pasteViewModel = new QButtonViewModel(new Components.QMultiParameterModel());
        }

        /// <summary>
        /// Runs from OnApplyTemplate because it touches named child controls. Each call adds button
        /// items and subscribes handlers again.
        /// </summary>
        private void SetFilterControlDataContext()
        {
            var filterON = new ButtonItem(Color.FromArgb(255, 70, 70, 71), "ON", string.Empty, 1);
            var filterOFF = new ButtonItem(Color.FromArgb(255, 70, 70, 71), "OFF", string.Empty, 0);

            var deleteButton = new ButtonItem(Color.FromArgb(255, 70, 70, 71), "DELETE", string.Empty, 0);
            var copyButton = new ButtonItem(Color.FromArgb(255, 70, 70, 71), "COPY", string.Empty, 0);
            var pasteButton = new ButtonItem(Color.FromArgb(255, 70, 70, 71), "PASTE", string.Empty, 0);

            _bypassViewModel.Size = new Size(77, 30);
            _bypassViewModel.OverrideAlert = true;
            _bypassViewModel.Foreground = new SolidColorBrush(FilterForeground);
            _bypassViewModel.ShowDropShadow = false;
            _bypassViewModel.Items.Add(filterON);
            _bypassViewModel.Items.Add(filterOFF);
            _bypassViewModel.SelectedItem = filterON;
            _bypassViewModel.ValueEquation = Foundation.VEQSelect.None;

            _typeViewModel.Size = new Size(137, 30);
            _typeViewModel.Background = new SolidColorBrush(FilterBackground);
            _typeViewModel.Foreground = new SolidColorBrush(FilterForeground);

            // Keeps IsEditingQ and IsEditingSlope in step with the filter type the user picks.
            _typeViewModel.PropertyChanged += FilterType_PropertyChanged;

            // These increments are defaults only; SetControlIncrements replaces all four spinners'
            // values at once.
            _frequencyViewModel.Increment = 0.08;
            _frequencyViewModel.Orientation = Orientation.Horizontal;
            _frequencyViewModel.Size = new Size(90, 30);
            _frequencyViewModel.Foreground = ForegroundBrush;
            _frequencyViewModel.DisplayUnits = true;

            _gainViewModel.Orientation = Orientation.Horizontal;
            _gainViewModel.Size = new Size(90, 30);
            _gainViewModel.Foreground = ForegroundBrush;
            _gainViewModel.DisplayUnits = true;

            _qViewModel.Increment = 0.1;
            _qViewModel.Orientation = Orientation.Horizontal;
            _qViewModel.Size = new Size(90, 30);
            _qViewModel.Foreground = ForegroundBrush;
            _qViewModel.DisplayUnits = true;

            _slopeViewModel.Increment = 0.1;
            _slopeViewModel.Orientation = Orientation.Horizontal;
            _slopeViewModel.Size = new Size(90, 30);
            _slopeViewModel.Foreground = ForegroundBrush;

            _deleteViewModel.Size = new Size(77, 30);
            _deleteViewModel.OverrideAlert = true;
            _deleteViewModel.ShowDropShadow = false;
            _deleteViewModel.Items.Add(deleteButton);
            _deleteViewModel.SelectedItem = deleteButton;
            // Delete, copy and paste clicks run the methods in the Button Actions region.
            _deleteViewModel.ClickAction = DeleteCurve;

            _copyViewModel.Size = new Size(77, 30);
            _copyViewModel.OverrideAlert = true;
            _copyViewModel.ShowDropShadow = false;
            _copyViewModel.Items.Add(copyButton);
            _copyViewModel.SelectedItem = copyButton;
            _copyViewModel.ClickAction = CopyCurve;

            _pasteViewModel.Size = new Size(77, 30);
            _pasteViewModel.OverrideAlert = true;
            _pasteViewModel.ShowDropShadow = false;
            _pasteViewModel.Items.Add(pasteButton);
            _pasteViewModel.SelectedItem = pasteButton;
            _pasteViewModel.ClickAction = PasteCurve;


            //Hookup QBandwidthConvert event handler to watch for changing q and bandwidth
            Utilities.QBandwidthConversion.QBandwidthCovertEvent += ConvertingQBandwidth;
            // The label binds to this control, which is where QBandwidthLabel lives.
            _QBandwidthLabel.DataContext = this;
            // Sets the first label text. On the first run _lastCurve is still null, so nothing is
            // rebound.
            ConvertingQBandwidth();

            // Data contexts are assigned last, after every view model is configured.
            _bypassButton.DataContext = _bypassViewModel;
            _typeCombo.DataContext = _typeViewModel;
            _freqSpinner.DataContext = _frequencyViewModel;
            _gainSpinner.DataContext = _gainViewModel;
            _qSpinner.DataContext = _qViewModel;
            _slopeSpinner.DataContext = _slopeViewModel;
            _deleteButton.DataContext = _deleteViewModel;
            _copyButton.DataContext = _copyViewModel;
            _pasteButton.DataContext = _pasteViewModel;
        }


        /// <summary>
        /// Reacts only to SelectedItem changes. A null selection or null Display leaves both flags
        /// as they were, and a non-string Display would fail the cast.
        /// </summary>
        private void FilterType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SelectedItem"))
            {
                if (_typeViewModel.SelectedItem != null && _typeViewModel.SelectedItem.Display != null)
                {
                    string filterType = (string)_typeViewModel.SelectedItem.Display;
                    IsEditingQ = QEditableFilterTypes.Contains(filterType);
                    IsEditingSlope = SlopeEditableFilterTypes.Contains(filterType);
                }
            }
        }

        /// <summary>
        /// The default null sender lets this serve as the static event's handler and also be called
        /// directly. Rebinding the last curve hands the view models fresh item lists after the
        /// Q/bandwidth mode changes.
        /// </summary>
        private void ConvertingQBandwidth(object sender = null)
        {
            QBandwidthLabel = Utilities.QBandwidthConversion.ConvertQtoBandwidth ? "BW" : "Q";

            if (_lastCurve != null)
                AttachFilterControls(_lastCurve);
        }

        public int EditingFilterNumber
        {
            get { return (int)GetValue(EditingFilterNumberProperty); }
            set { SetValue(EditingFilterNumberProperty, value); }
        }

        public bool IsEditingQ
        {
            get { return (bool)GetValue(IsEditingQProperty); }
            set { SetValue(IsEditingQProperty, value); }
        }

        public bool IsEditingSlope
        {
            get { return (bool)GetValue(IsEditingSlopeProperty); }
            set { SetValue(IsEditingSlopeProperty, value); }
        }

        public bool ShowLabels
        {
            get { return (bool)GetValue(ShowLabelsProperty); }
            set { SetValue(ShowLabelsProperty, value); }
        }

        public Color FilterBackground
        {
            get { return (Color)GetValue(FilterBackgroundProperty); }
            set { SetValue(FilterBackgroundProperty, value); }
        }

        public Color FilterForeground
        {
            get { return (Color)GetValue(FilterForegroundProperty); }
            set { SetValue(FilterForegroundProperty, value); }
        }

        public string QBandwidthLabel
        {
            get { return (string)GetValue(QBandwidthLabelProperty); }
            set { SetValue(QBandwidthLabelProperty, value); }
        }


        /// <summary>
        /// When false, paste never copies the filter type, though frequency, gain, Q, slope and
        /// active state are still pasted.
        /// </summary>
        public bool CanPasteFilterType { get; set; }

        /// <summary>
        /// Styling and binding come first, then the graph is read from DataContext; a DataContext
        /// that is not a TeltaNexEQGraph leaves _eqGraph null and binds nothing. For example,
        /// EditingFilterNumber 3 binds Channels[0].Curves[2] once, and such fixed editors never
        /// subscribe to selection changes.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            SetFilterControlDataContext();

            _eqGraph = DataContext as TeltaNexEQGraph;

            if (EditingFilterNumber > 0)
            {
                if (_eqGraph == null)
                    return;

                // Returns before indexing Channels[0] when the graph has no channels.
                if (!_eqGraph.Channels.Any())
                    return;
                
                var curve = _eqGraph.Channels[0].Curves[EditingFilterNumber - 1];
                AttachFilterControls(curve);
            }
            else
            {
                if (_eqGraph != null) 
                    _eqGraph.OnSelectionChanged += EqGraph_OnSelectionChanged;
            }
        }

        /// <summary>
        /// A selection event with no curve leaves the controls bound to the previous curve.
        /// </summary>
        private void EqGraph_OnSelectionChanged(object sender, CurveSelectionEventArgs e)
        {
            if (e._curve != null)
                AttachFilterControls(e._curve);
        }

        /// <summary>
        /// Builds one StateVariableItem per PEQ_Params for each parameter. Bypass and gain are
        /// added only when their SVI and SV exist, so those lists can be shorter than the type,
        /// frequency, Q and slope lists, which take every parameter set. Null Parameters gives
        /// empty lists, which clears every binding. Reads _eqGraph, so a graph must be set first.
        /// </summary>
        public void AttachFilterControls(TeltaNexEQCurve curve)
        {
            var bypass = new List<Foundation.Interfaces.IStateVariableItem>();
            var filtertype = new List<Foundation.Interfaces.IStateVariableItem>();
            var frequency = new List<Foundation.Interfaces.IStateVariableItem>();
            var gain = new List<Foundation.Interfaces.IStateVariableItem>();
            var q = new List<Foundation.Interfaces.IStateVariableItem>();
            var slope = new List<Foundation.Interfaces.IStateVariableItem>();

            if (curve.Parameters != null)
            {
                var curveParameters = curve.Parameters.OfType<PEQ_Params>();

                foreach (PEQ_Params param in curveParameters)
                {
                    if (param._ActiveSVI != null && param._ActiveSVI.SV != null)
                        bypass.Add(new TELTANEX.VALRIBEX.Controls.StateVariableItem(param._ActiveSVI));

                    filtertype.Add(new TELTANEX.VALRIBEX.Controls.StateVariableItem(param._FilterTypeSVI));
                    frequency.Add(new TELTANEX.VALRIBEX.Controls.StateVariableItem(param._FrequencySVI));

                    if (param._GainSVI != null && param._GainSVI.SV != null)
                        gain.Add(new TELTANEX.VALRIBEX.Controls.StateVariableItem(param._GainSVI));

                    q.Add(new TELTANEX.VALRIBEX.Controls.StateVariableItem(param._QSVI));
                    slope.Add(new TELTANEX.VALRIBEX.Controls.StateVariableItem(param._SlopeSVI));
                }
            }

            _bypassViewModel.StateVariableItems = bypass;
            _typeViewModel.StateVariableItems = filtertype;
            // Applied after the type view model gets its items, so the default choice is made
            // among the newly bound items.
            if (_eqGraph.InArrayCalibrationPanel)
            {
                SetDefaultSelectedItem();
            }
            _frequencyViewModel.StateVariableItems = frequency;
            _gainViewModel.StateVariableItems = gain;
            _qViewModel.StateVariableItems = q;
            _slopeViewModel.StateVariableItems = slope;

            // Stored after binding, so a later Q/bandwidth toggle rebinds this same curve.
            _lastCurve = curve;
        }


        /// <summary>
        /// Only in the array calibration panel, and only for filter 1: a "Parametric EQ" selection
        /// is swapped for "LP Shelf EQ". SingleOrDefault yields null when no such item exists and
        /// throws if there are two.
        /// </summary>
        private void SetDefaultSelectedItem()
        {
            if (_typeViewModel.SelectedItem == null)
                return;

            string selectedFilterType = (string)_typeViewModel.SelectedItem.Display;

            if (string.IsNullOrEmpty(selectedFilterType))
                return;

            if (this.EditingFilterNumber == 1 && selectedFilterType.Equals("Parametric EQ"))
            {
                DiscreteItem itemToSelect = _typeViewModel.Items.SingleOrDefault(i => ((string)i.Display).Equals("LP Shelf EQ"));
                _typeViewModel.SelectedItem = itemToSelect;
            }
        }

        #region Button Actions

        /// <summary>
        /// With a graph, there are four cases: following the selection with a selected curve resets
        /// that curve; a fixed editor with a selected curve calls SetAndDeleteCurve(true); a fixed
        /// editor with none calls it with false; following the selection with none does nothing.
        /// SaveGraph is raised in all cases, even without a graph.
        /// </summary>
        private void DeleteCurve()
        {
            if (_eqGraph != null)
            {
                if (_eqGraph.SelectedCurve != null)
                {
                    if (EditingFilterNumber == 0)
                    {
                        _eqGraph.SelectedCurve.ResetCurve();
                    }
                    else
                    {
                        SetAndDeleteCurve(true);
                    }
                }
                else if (EditingFilterNumber != 0)
                {
                    SetAndDeleteCurve(false);
                }
            }

            if (SaveGraph != null)
                SaveGraph();
        }

        /// <summary>
        /// A fixed editor copies from channel 0 but still needs SelectedChannel and its Curves to
        /// be non-null. A curve that is not a TeltaNexParametricEQCurve casts to null and is logged
        /// as a failure.
        /// </summary>
        private void CopyCurve()
        {
            if (_eqGraph != null && _eqGraph.SelectedChannel != null && _eqGraph.SelectedChannel.Curves != null)
            {
                TeltaNexParametricEQCurve curve = null;

                if (EditingFilterNumber == 0)
                {
                    curve = _eqGraph.SelectedCurve as TeltaNexParametricEQCurve;
                }
                else
                {
                    // A fixed-number editor copies from channel 0, the channel OnApplyTemplate
                    // binds it to.
                    curve = _eqGraph.Channels[0].Curves[EditingFilterNumber - 1] as TeltaNexParametricEQCurve;
                }

                if (curve != null)
                {
                    // The copy is stored on the graph, so any editor sharing this graph can paste
                    // it through CopiedCurveInfo.
                    _eqGraph.CopiedCurve = (TeltaNexEQCurve)curve;

                    if (SaveGraph != null)
                        SaveGraph();

                    // Paste becomes available only after a successful copy.
                    _pasteButton.IsEnabled = true;
                }
                else
                    Foundation.TelnetLog.Fail("Invalid command, curve not selected");
            }
        }

        /// <summary>
        /// Picks the target the same way CopyCurve picks the source. The filter type is pasted only
        /// when CanCopyPasteFilterType allows it, and every other value is always pasted. SaveGraph
        /// is raised only when a paste happens.
        /// </summary>
        private void PasteCurve()
        {
            if (_eqGraph != null && _eqGraph.SelectedChannel != null && _eqGraph.SelectedChannel.Curves != null && _eqGraph.CopiedCurveInfo != null)
            {
                TeltaNexParametricEQCurve curveToPasteTo = null;

                if (EditingFilterNumber == 0)
                {
                    curveToPasteTo = _eqGraph.SelectedCurve as TeltaNexParametricEQCurve;
                }
                else
                {
                    curveToPasteTo = _eqGraph.Channels[0].Curves[EditingFilterNumber - 1] as TeltaNexParametricEQCurve;
                }

                var copiedCurveInfo = _eqGraph.CopiedCurveInfo;
                if (copiedCurveInfo != null && curveToPasteTo != null)
                {
                    if (CanCopyPasteFilterType(copiedCurveInfo))
                        curveToPasteTo.Filter = copiedCurveInfo.Filter;
                    curveToPasteTo.CenterFreq = copiedCurveInfo.CenterFreq;
                    curveToPasteTo.GainDB = copiedCurveInfo.GainDB;
                    curveToPasteTo.Q = copiedCurveInfo.Q;
                    curveToPasteTo.Slope = copiedCurveInfo.Slope;
                    curveToPasteTo.Active = copiedCurveInfo.IsActive;

                    // Refreshes the shadow state variables for indexes 0 through 5 after the
                    // properties are set, so they match the pasted values.
                    for (int i = 0; i < CURVE_PARAM_COUNT; i++)
                        curveToPasteTo.UpdateShadowSVs(i);

                    if (SaveGraph != null)
                        SaveGraph();
                }
            }
        }

        /// <summary>
        /// Compares current filter types with the paste filter.  Returns true if paste is allowed or already exists in the current filter list.
        /// </summary>
        private bool CanCopyPasteFilterType(TELTANEX.VALRIBEX.Controls.Graphs.EQCurveInfo copiedCurve)
        {
            // Checks against _filterTypeFilters if it was set, and against the type view model's
            // items otherwise. For example, with filters set to "LP EQ" and "HP EQ", a copied
            // "Parametric EQ" is refused and the target keeps its own type. List<object>.Contains
            // compares strings by value because string overrides Equals.
            var canBePasted = false;
            if (_filterTypeFilters == null)
            {
                canBePasted = _typeViewModel.Items.Any(item => ((string)(item.Display)).Equals(copiedCurve.FilterTypeDisplay));
            }
            else
            {
                canBePasted = _filterTypeFilters.Contains(copiedCurve.FilterTypeDisplay);
            }

            // CanPasteFilterType false overrides a match found above.
            if (CanPasteFilterType)
                return canBePasted;
            else
                return false;
        }
        #endregion

        /// <summary>
        /// Asks the graph to select this editor's curve, then resets it as a parametric curve. The
        /// filter type is saved and restored, so a delete clears values but keeps the type.
        /// flattenOnly matters only in the array calibration panel; every caller passes it
        /// explicitly.
        /// </summary>
        private void SetAndDeleteCurve(bool flattenOnly = false)
        {
            _eqGraph.SetSelectedCurve(EditingFilterNumber - 1, 0, null);
            var curve = _eqGraph.SelectedCurve as TeltaNexParametricEQCurve;

            if (curve != null)
            {
                // Saved before the reset because both reset paths may change Filter.
                var curveFilterType = curve.Filter;

                if (_eqGraph.InArrayCalibrationPanel)
                    curve.ResetSpacedCurve(flattenOnly);
                else
                    curve.ResetCurve();

                curve.Filter = curveFilterType;
            }
        }

        /// <summary>
        /// Filters the type list shown, and keeps the same list for paste checks in
        /// CanCopyPasteFilterType.
        /// </summary>
        public void SetFilterTypeFilters(List<object> filters)
        {
            _typeViewModel.Filters(filters, null);
            _filterTypeFilters = filters;
        }

        /// <summary>
        /// Gates the type list and the four spinners through IsAllowed; the bypass and delete
        /// buttons are left alone.
        /// </summary>
        public void AllowOrDisAllowSpinners(bool isallowed)
        {
            _typeViewModel.IsAllowed = isallowed;
            _frequencyViewModel.IsAllowed = isallowed;
            _qViewModel.IsAllowed = isallowed;
            _slopeViewModel.IsAllowed = isallowed;
            _gainViewModel.IsAllowed = isallowed;
        }

        /// <summary>
        /// Replaces the per-spinner defaults set in SetFilterControlDataContext, 0.08 for frequency
        /// and 0.1 for Q and slope, with one value for all four.
        /// </summary>
        public void SetControlIncrements(double increment)
        {
            _gainViewModel.Increment = increment;
            _qViewModel.Increment = increment;
            _slopeViewModel.Increment = increment;
            _frequencyViewModel.Increment = increment;
        }

        /// <summary>
        /// Gives all four spinners the same Interval.
        /// </summary>
        public void SetSpinnerInterval(int interval)
        {
            _gainViewModel.Interval = interval;
            _qViewModel.Interval = interval;
            _slopeViewModel.Interval = interval;
            _frequencyViewModel.Interval = interval;
        }

        /// <summary>
        /// Static so one call reconfigures gain on many editors; it can reach their private view
        /// models because it belongs to the same class. It needs editors that are not disposed,
        /// since Dispose nulls the view models.
        /// </summary>
        public static void ConfigureGain(List<EqFilterEditor> filters, TELTANEX.VALRIBEX.Controls.BumpInterface newInterface, double increment)
        {
            foreach (var filter in filters)
            {
                filter._gainViewModel.InterfaceType = newInterface;
                filter._gainViewModel.Increment = increment;
            }
        }

        /// <summary>
        /// Sets IsEnabled on the child controls directly, unlike AllowOrDisAllowSpinners, which
        /// works through the view models.
        /// </summary>
        public void EnableControls(bool enable)
        {
            _freqSpinner.IsEnabled = enable;
            _gainSpinner.IsEnabled = enable;
            _qSpinner.IsEnabled = enable;
            _deleteButton.IsEnabled = enable;
            _bypassButton.IsEnabled = enable;
            _slopeSpinner.IsEnabled = enable;
            _typeCombo.IsEnabled = enable;
            _copyButton.IsEnabled = enable;
            _pasteButton.IsEnabled = enable;
        }

        /// <summary>
        /// Detaches the selection, type-change and static Q/bandwidth handlers, then disposes the
        /// graph taken from DataContext. The static event holds a reference to this control until
        /// the handler is removed. Each view model is disposed and nulled, so a second call skips
        /// those steps.
        /// </summary>
        public void Dispose()
        {
            if (_eqGraph != null)
            {
                _eqGraph.OnSelectionChanged -= EqGraph_OnSelectionChanged;
                _typeViewModel.PropertyChanged -= FilterType_PropertyChanged;

                Utilities.QBandwidthConversion.QBandwidthCovertEvent -= ConvertingQBandwidth;

                _eqGraph.Dispose();
                _eqGraph = null;
            }

            if (_bypassViewModel != null)
            {
                _bypassViewModel.Dispose();
                _bypassViewModel = null;
            }

            if (_typeViewModel != null)
            {
                _typeViewModel.Dispose();
                _typeViewModel = null;
            }

            if (_frequencyViewModel != null)
            {
                _frequencyViewModel.Dispose();
                _frequencyViewModel = null;
            }

            if (_gainViewModel != null)
            {
                _gainViewModel.Dispose();
                _gainViewModel = null;
            }

            if (_qViewModel != null)
            {
                _qViewModel.Dispose();
                _qViewModel = null;
            }

            if (_slopeViewModel != null)
            {
                _slopeViewModel.Dispose();
                _slopeViewModel = null;
            }

            if (_deleteViewModel != null)
            {
                _deleteViewModel.Dispose();
                _deleteViewModel = null;
            }

            if (_copyViewModel != null)
            {
                _copyViewModel.Dispose();
                _copyViewModel = null;
            }

            if (_pasteViewModel != null)
            {
                _pasteViewModel.Dispose();
                _pasteViewModel = null;
            }

            // Drops the remembered curve and the filter list, so a stray Q/bandwidth event finds
            // no curve to rebind.
            _lastCurve = null;
            _filterTypeFilters = null;
        }

        /// <summary>
        /// Fires on any left button release over the control, whether or not a value changed.
        /// </summary>
        private void UserControl_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (SaveGraph != null)
                SaveGraph(); //causes hproeqgraph to redraw
        }
    }
}
