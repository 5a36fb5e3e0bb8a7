/*
 * Drives a group equalization panel by keeping a static map from each group GUID to its curves
 * (curve index to parameter arrays) and showing the selected group's curves on a hosted EQ graph.
 * When the grouping selector changes, the previous band and meter data are released, band data and
 * bandpass meters are rebuilt for the new group, and curves for the group, its ancestors and its
 * free bands are attached in that order. State-machine mode messages switch gain increments and
 * drag steps between show and tune settings, turn measurement drawing on or off, and swap the
 * graph controls for the delay spinner. A master toggle writes delay-bypass state variables. The
 * static map can be written to and read from XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media;
using Caliburn.Micro;
using Components;
using Components.Interfaces;
using Components.ViewModels;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;
using PMAccessControl;
using PMComponents.Controls;
using PMComponents.Interfaces;
using PMComponents.Views;
using Storage.Band;
using System.Windows;
using System.Windows.Controls;
using Utilities;
using GraphParamBase = TELTANEX.VALRIBEX.Graphs.GraphParamBase;
using Parameter = TELTANEX.VALRIBEX.Storage.StateVariable;
using TickPlacement = Foundation.TickPlacementEnhanced;

namespace PMComponents.ViewModels
{
    /// <summary>
    /// Equalization Control Panel that contains the information and parameters to added EQ functionality to PMWindow.
    /// </summary>
    public sealed class EQTuningPanelViewModel : Caliburn.Micro.Screen, IEQTuningPanelViewModel,
                                                 IHandle<ISessionChangedMessage>, IHandleModeChanged<IModeEnteredMessage>,
                                                 IHandle<UserGroupEvent>, IHandleModeChanged<IModeLeftMessage>
    {
        #region member variables
        /// <summary>
        /// Static and shared by every instance: group GUID maps to curve index, which maps to that
        /// curve's parameter array. Serialization, filter counting and gain checks all read this
        /// one map.
        /// </summary>
        public static readonly Dictionary<Guid, Dictionary<int, GraphParamBase[]>>  GroupEQMapping = 
                        new Dictionary<Guid, Dictionary<int, GraphParamBase[]>>();
        /// <summary>
        /// Points at one inner dictionary of GroupEQMapping, chosen by the last successful
        /// SetCurveMapping; Add and ClearCurveMapOfGroup act on whichever group it currently refers
        /// to.
        /// </summary>
        private static Dictionary<int, GraphParamBase[]> _curveMapping = new Dictionary<int, GraphParamBase[]>();

        private const string VENUE = "Venue";
        /// <summary>
        /// Subtracted from a band group's size to get the bands usable for tuning curves, both in
        /// MaxBandCount and in the capacity check in AttachGraph.
        /// </summary>
        private const int RESERVED_BAND_COUNT = 5;

        private readonly IWindowRemote _remote;
        private readonly IStateMachine _stateMachine;
        private readonly IEventAggregator _events;

        public readonly TeltaNexEQGraph EQGraph;
        internal IGroupingSelector Selector;
        private readonly Brush _onColor = Brushes.Green;
        private readonly Brush _offColor = Brushes.Gray;
        private const string ON_TEXT = "ON"; 
        private const string OFF_TEXT = "OFF"; 

        private bool _isDisposed;
        private bool _isEnabled;
        private bool _masterEnableOn = true;
        private List<IStateVariableItem> _selectedVMCourseDelayBypassSVs;
        /// <summary>
        /// Band groups of the selected group, filled by ConfigureForSelectedGroup and emptied by
        /// DetachEqGraph; most band counts in this class are computed from it.
        /// </summary>
        private readonly Dictionary<BandGroupIndex, BandGroup> _eqBandData = new Dictionary<BandGroupIndex, BandGroup>();
        /// <summary>
        /// One meter column per band name; left HPF and LPF bandpasses share the key "L" and so
        /// share one column.
        /// </summary>
        internal readonly Dictionary<string, BandpassMonitoringData> BandpassMonitorMapping =
                                new Dictionary<string, BandpassMonitoringData>();

        /// <summary>
        /// Width of one meter column: 0 when the meter panel is collapsed, 55 when expanded.
        /// </summary>
        private double _meterRowWidth;
        #endregion

        #region properties
        /// <summary>
        /// Used to set up the controls for EQ if the device implements it.
        /// </summary>
        public EQTuningPanelViewModel()
        {
            //get remote
            var remoteFactory = ServiceLocator.Instance.GetService<ICommonRemoteFactory>();
            // The remote is given a callback that returns this view model, so it always resolves
            // to the current instance.
            _remote = remoteFactory.CreateRemote(() => { return this; });

            _stateMachine = ServiceLocator.Instance.GetService<IStateMachine>();
            _events = ServiceLocator.Instance.GetService<IEventAggregator>();

            // Registers for session-change and user-group messages through the event aggregator;
            // mode messages come through the state machine subscriptions below.
            _events.Subscribe(this);

            // Only these five modes send enter/leave messages to the IModeEnteredMessage and
            // IModeLeftMessage handlers.
            _stateMachine.Subscribe(this, PMModeFunctions.ConfigureEQTuningPanel);
            _stateMachine.Subscribe(this, PMOnlineControl.AmplifierON);
            _stateMachine.Subscribe(this, PMMeasurementShow.PurgeFilter);
            _stateMachine.Subscribe(this, PMMeasurementShow.TransferCurve);
            _stateMachine.Subscribe(this, PMMeasurementShow.EQCurveLoopDone);

            EQGraph = new TeltaNexEQGraph();
            EQGraph.FixParentChangedForWPF();
            // Peak nubs are drawn only for the first selected curve, so ancestor curves drawn on
            // the same graph show no handles.
            EQGraph.NubDrawPeqWhen = NubDrawWhen.FirstSelectedCurveOnly;
            this.DisplayName = "Group EQ";
            // Keeps the stored node addresses of the PEQ state variables up to date when a node is
            // readdressed; removed again in Dispose.
            NodeCollectionManager.Instance.NodeAddressChanged += Instance_NodeAddressChanged;
            IsEnabled = true;
            DelaySpinnerVM = new QSpinnerViewModel(new QSubrangedModel());
            // The delay spinner is built once and shown in milliseconds; its state variables are
            // swapped on each group selection by LoadDelayStateVariables.
            DelayControlsHelpers.SetupMeasurementDelaySpinner("ms", DelaySpinnerVM);
            _selectedVMCourseDelayBypassSVs = new List<IStateVariableItem>();

            // Sets the initial ON text and green color, because _masterEnableOn starts as true and
            // the setter only refreshes on a change.
            RefreshDelayTextAndColor();
        }

        public void Dispose()
        {
            // A second call returns here, so events are not unsubscribed twice and the graph is
            // not disposed again.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;

            NodeCollectionManager.Instance.NodeAddressChanged -= Instance_NodeAddressChanged;

            //Get UsedFilter % before dispose of graph
            if (View != null)
            {
                // Used-filter figures are read from the view while the graph and Selector are
                // still alive; this line needs Selector to be set.
                View.SaveUsedFilters(Selector.SelectedModel);
            }

            // Bands and meter data are released before the graph itself is disposed, and the
            // graph's parameters are cleared.
            DetachEqGraph();
            if (Selector != null)
            {
                Selector.SelectionChanged -= GroupSelectionChanged;
            }

            EQGraph.Dispose();

            if (View == null)
            {
                return;
            }

            //Release the EQGraphic Control:
            if (View._graphBorder != null)
            {
                // The WinForms child is detached from its host before the host is disposed, then
                // the border gives up the host.
                var widformsHost = View._graphBorder.Child as WindowsFormsHost;
                if (widformsHost != null)
                {
                    widformsHost.Child = null;
                    widformsHost.Dispose();
                }
                View._graphBorder.Child = null;
                View._graphBorder = null;
            }

            //Release all the Delay Controls: 
            foreach (var child in View._gridField.Children)
            {
                // Only children that implement IDisposable are disposed; the grid is emptied
                // afterwards either way.
                if (child is IDisposable)
                {
                    (child as IDisposable).Dispose();
                }
            }
            View._gridField.Children.Clear();
        }

        /// <summary>
        /// Disposes every band of every band group and every meter entry, then empties both
        /// dictionaries and the graph's parameters. Each band is cast to EqBand, so a band of any
        /// other type would throw InvalidCastException.
        /// </summary>
        private void DetachEqGraph()
        {
            foreach (var val in _eqBandData.Values)
            {
                foreach (var band in val.Cast<EqBand>())
                {
                    band.Dispose();
                }
            }
            foreach (var bm in BandpassMonitorMapping)
            {
                bm.Value.Dispose();
            }

            _eqBandData.Clear();
            BandpassMonitorMapping.Clear();
            EQGraph.ClearAllParameters();
        }

        /// <summary>
        /// Returns every curve on every graph channel to its default state; it does nothing if the
        /// graph or its channel list is null.
        /// </summary>
        private void ResetEqGraph()
        {
            //Reset every curve on the graph.
            if (EQGraph == null || EQGraph.Channels == null)
            {
                return;
            }

            foreach (var ch in EQGraph.Channels)
            {
                foreach (var curve in ch.Curves)
                {
                    curve.ResetCurve();
                }
            }
        }

        /// <summary>
        /// Full reset of the panel: unlocks frequency, resets the curves unless that step is
        /// suspended, releases the band data, and empties the static group map, which affects every
        /// instance.
        /// </summary>
        public void ClearData()
        {
            if (EQGraph != null)
            {
                EQGraph.IsFrequencyLocked = false;
            }
            // Callers can suspend this step so the curves keep their drawn shape while the data
            // behind them is cleared.
            if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.ResetGraphOnClear))
            {
                ResetEqGraph();
            }

            DetachEqGraph();

            //This should remove the clear out the association with the array node and the curves.
            if (GroupEQMapping != null)
            {
                GroupEQMapping.Clear();
            }

            if (_curveMapping != null)
            {
                _curveMapping.Clear();
            }

            // After DetachEqGraph has emptied _eqBandData, NumberOfBandsAvailable is 0, so
            // LatestNumberOfBandsAvailable is set to 0 here unless it already was.
            NotifyOfPropertyChange(() => NumberOfBandsAvailable);

            if (NumberOfBandsAvailable != LatestNumberOfBandsAvailable)
            {
                LatestNumberOfBandsAvailable = NumberOfBandsAvailable;
            }
        }

        /// <summary>
        /// Clears the in-use bands of every EQ-related group of the given array without touching
        /// the panel's own band data. A temporary dictionary is filled for each group and emptied
        /// after use, and null is passed as the callback, so no meter entries are created.
        /// </summary>
        public void ClearData(ISpeakerCollectionBaseViewModel array)
        {
            var allGrouping = GroupingToolboxViewModel.FindAllEQRelatedGroupsOfArrayKey(array.CircuitGridModel);
            Dictionary<BandGroupIndex, BandGroup> eqBandData = new Dictionary<BandGroupIndex, BandGroup>();

            foreach (var groupItem in allGrouping)
            {
                EQGraphSetupHelper.PopulateEQBandData(groupItem.Bandpasses, eqBandData, null);
                if (eqBandData.Count > 0)
                {
                    // The query is lazy, so it is run by Apply before eqBandData is cleared on the
                    // next line.
                    var eqBands = eqBandData.Values.SelectMany(bg => bg.Where(band => band.IsInUse));

                    eqBands.Apply(band => ((EqBand)band).Clear());
                    eqBandData.Clear();
                }
            }
        }

        //a method used to reset all the curves on the channel, used to clear out the current curves and restore default state.
        private void ResetEQChannel(EQChannel channel)
        {
            // An empty or null channel has nothing to reset, so the method returns early.
            if (channel == null || channel.Curves == null || channel.CurveCount <= 0)
            {
                return;
            }

            foreach (var curve in channel.Curves)
            {
                curve.ResetCurve();
            }
        }

        public bool IsEnabled
        {
            get {
            	return _isEnabled;
            }
            set {
				_isEnabled = value;
                NotifyOfPropertyChange(() => IsEnabled);
            }
        }

        /// <summary>
        /// The smallest count of free bands across all band groups. For example, groups with 3 and
        /// 5 free bands give 3, so each free curve can be given one band in every group.
        /// </summary>
        public int NumberOfBandsAvailable
        {
            get
            {
                if (_eqBandData.Count <= 0)
                {
                    return 0;
                }
                return _eqBandData.Values.Min(group => group.NumberOfBandsAvailable);
            }
        }

        /// <summary>
        /// Maximum number of available EQ filters that can be applied.
        /// </summary>
        private int MaxBandCount
        {
            get
            {
                if (_eqBandData.Count <= 0)
                {
                    return 0;
                }
                // The largest band group size minus the reserved bands; for example, a group of 16
                // bands gives 11. It is 0 when no band data is loaded.
                return _eqBandData.Values.Max(group => group.Count) - RESERVED_BAND_COUNT;
            }
        }

        /// <summary>
        /// Updated by ClearData to follow NumberOfBandsAvailable after a reset.
        /// </summary>
        internal int LatestNumberOfBandsAvailable { get; set; }
        #endregion

        public EqFilterEditor EqFilterEditor
        {
            // Reads the editor from the view, so View must be set before this is used.
            get { return View._eqFilterEditor; }
        }

        /// <summary>
        /// The ability to interact with the Graph.
        /// </summary>
        public bool IsGraphHitTestVisible
        {
            get { return EQGraph.IsHitTestVisible; }
            set { EQGraph.IsHitTestVisible = value; }
        }

        public bool AreEQControlsVisible
        {
            // The EQ controls count as visible while the graph says EQ curves are needed for
            // measurement; the delay spinner is shown when they are not.
            get { return EQGraph.AreEQCurvesNeededForMeasurement; }
        }

        public bool IsDelayEnabled { get; set; }

        public QSpinnerViewModel DelaySpinnerVM {get; set;}

        public bool MasterEnableOn
        {
            get{return _masterEnableOn;}
            set{
                // Setting the same value does nothing, so the bypass state variables are written
                // only on a real change.
                if (_masterEnableOn == value)
                {
                    return;
                }
                _masterEnableOn = value;
                RefreshDelayTextAndColor();
                // Bypass is the inverse of enable: turning master enable off writes bypass on to
                // each coarse-delay bypass state variable of the selected group.
                foreach (var sv in _selectedVMCourseDelayBypassSVs)
                {
                    DelayControlsHelpers.SetDelayBypassSV(this, sv, !_masterEnableOn);
                }
                NotifyOfPropertyChange(() => MasterEnableColor);
                NotifyOfPropertyChange(() => MasterButtonText);
                // The spinner follows the master switch, though GroupSelectionChanged also
                // requires that the selected group allow delay.
                DelaySpinnerVM.IsEnabled = _masterEnableOn;
            }
        }

        /// <summary>
        /// Gets/sets the On/Off status of the Group Master Enabled IQIndicator.
        /// </summary>
        public Brush MasterEnableColor { get; set; }


        /// <summary>
        /// Gets/sets the text on the Group Master Enabled QIndicator.
        /// </summary>
        public string MasterButtonText { get; set; }

        /// <summary>
        /// Disable the Nubbins on the Graph controls.
        /// </summary>
        public bool DisableNubbins
        {
            get { return EQGraph.InteractionDisabled; }
            set { EQGraph.InteractionDisabled = value; }
        }

        /// <summary>
        /// Controls the how much the curve changes with mouse scroll wheel or arrow keys.
        /// </summary>
        public float DragDelta
        {
            get { return EQGraph.DragDelta; }
            set { EQGraph.DragDelta = value; }
        }

        public void PreSelectCurve()
        {
            // Selects channel 0 and its curve 0 on the graph.
            EQGraph.SetSelectedChannel(0, null);
            EQGraph.SetSelectedCurve(0, 0, null);
        }

        #region Metering Panel methods.

        public IEnumerable<BandpassMonitoringData> BandpassMonitoringCollection
        {
            get { return BandpassMonitorMapping.Values; }
        }

        public double MeterPanelWidth
        {
            // Total meter panel width is the number of band names times the column width; for
            // example, 4 names at 55 give 220, and 0 when collapsed.
            get { return BandpassMonitorMapping.Keys.Count * _meterRowWidth; }
        }

        public ICommand ExpandCollapseMetersCommand
        {
            // A new command is built on each read, and its parameter must be a bool, since it is
            // cast directly.
            get { return new RelayCommand(o => { ExpandCollapseMeterPanel((bool)o); }); }
        }

        private void ExpandCollapseMeterPanel(bool collapse)
        {
            // The collapsed flag is static on the view type, so it is shared by every panel and
            // reapplied by InitializeMeterPanelStatus.
            EQTuningPanelView.IsCollapsed = collapse;
            _meterRowWidth = collapse ? 0 : 55;
            NotifyOfPropertyChange("MeterPanelWidth");
        }

        #endregion Metering Panel methods.

        /// <summary>
        /// For each PEQ curve parameter whose active state variable belongs to the readdressed
        /// node, the new address is copied to all six of its state variable items. Each array
        /// element is cast to PEQ_Params, so any other parameter type would throw.
        /// </summary>
        private void Instance_NodeAddressChanged(IVenueElementKey nodeKey)
        {
            foreach (var curveMapping in GroupEQMapping.Values)
            {
                foreach (var parameters in curveMapping.Values)
                {
                    foreach (var parameterBase in parameters)
                    {
                        var p = (PEQ_Params)parameterBase;

                        // Parameters whose active state variable is not bound have no node to
                        // compare and are skipped.
                        if (p._ActiveSVI.SV == null)
                        {
                            continue;
                        }
                        if (p._ActiveSVI.SV.Parent.INode.Key.Equals(nodeKey))
                        {
                            var addr = NodeCollectionManager.Instance.GetAddressFromKey(nodeKey);
                            p._ActiveSVI.NodeAddr = addr;
                            p._FilterTypeSVI.NodeAddr = addr;
                            p._FrequencySVI.NodeAddr = addr;
                            p._GainSVI.NodeAddr = addr;
                            p._QSVI.NodeAddr = addr;
                            p._SlopeSVI.NodeAddr = addr;
                        }
                    }
                }
            }
        }

        #region Routines used to Attach the EQ Graph to the Panel.
        /// <summary>
        /// The view that owns this view model.
        /// Used for controlling the look of the graph.
        /// </summary>
        internal EQTuningPanelView View { get; set; }

        /// <summary>
        /// Performs Initialization of the view after View setup.
        /// </summary>
        public void InitializeView()
        {
            // Large nubs are set before the view is configured, so they apply to every curve
            // attached later.
            EQGraph.DrawLargeNubs = true;

            if (Selector == null)
            {
                // The selector is taken from the mediator when none was set; note that this path
                // does not subscribe to SelectionChanged.
                Selector = MuteMediator.Instance.GroupingToolboxVM;
            }

            View._graphButtons.InitializeViewModels();
            // The graph buttons and the filter editor both raise SaveGraph into the same view
            // handler.
            View._graphButtons.SaveGraph += View.GraphButtons_SaveGraph;
            View._eqFilterEditor.SaveGraph += View.GraphButtons_SaveGraph;

            // The meter width is set first, then group data and curves are loaded, and the buttons
            // are enabled last because their state depends on the loaded band counts.
            InitializeMeterPanelStatus();
            ConfigureForSelectedGroup();
            EnableOrDisableControls();
        }

        /// <summary>
        /// Attaches the graph to panel column 0.  Should only be called within the PMView "." command handler
        /// after it loads.
        /// </summary>
        public void ConfigureForSelectedGroup()
        {
            // Does nothing when no group is selected. Otherwise it applies the mode settings,
            // makes sure the selected group has an entry in the static map, and makes
            // _curveMapping point at it.
            if (Selector == null || Selector.SelectedModel == null)
            {
                return;
            }
            SetMode();

            var compositeGuid = Selector.SelectedModel.GuidId;
            if (GroupEQMapping.ContainsKey(compositeGuid))
            {
                SetCurveMapping(compositeGuid);
            }
            else
            {
                // A group seen for the first time gets an empty curve map, so GetParameters below
                // never returns null for it.
                _curveMapping = new Dictionary<int, GraphParamBase[]>();
                GroupEQMapping.Add(compositeGuid, _curveMapping);
            }

            var data = Selector.SelectedModel;

            if (data == null)
            {
                return;
            }

            // Band groups for the selected group's bandpasses are added to _eqBandData, and
            // AddBandpassMonitoringData is passed as the callback so meter entries are built at
            // the same time.
            EQGraphSetupHelper.PopulateEQBandData(data.Bandpasses, _eqBandData, AddBandpassMonitoringData);
            // The buttons receive a copy of the group's curve map, so their changes to the
            // dictionary itself do not reach the static map.
            View._graphButtons.SetData(EQGraph, _eqBandData, new Dictionary<int, GraphParamBase[]>(GetParameters(data.GuidId)), data.GuidId);
        }

        public void MasterEnableClick(object sender, RoutedEventArgs e)
        {
            MasterEnableOn = !MasterEnableOn;
        }

        /// <summary> 
        /// Sets the _curveMapping to the corresponding one based on the guid. 
        /// </summary> 
        /// <param name="groupId">Guid to look up the _curveMapping object.</param> 
        /// <returns>false if the guid is invalid else true.</returns> 
        private bool SetCurveMapping(Guid groupId)
        {
            // On an empty or unknown GUID it returns false and leaves _curveMapping pointing at
            // whatever group it referred to before.
            if (groupId == Guid.Empty)
            {
                return false;
            }
            if (!GroupEQMapping.ContainsKey(groupId))
            {
                return false;
            }

            _curveMapping = GroupEQMapping[groupId];

            return true;
        }

        public void InitializeViewModel()
        {
            // Subscribes to selection changes only when Selector is still null. If InitializeView
            // has already set Selector, this returns early and GroupSelectionChanged is never
            // attached.
            if (Selector !=null){return;}
                
                Selector = MuteMediator.Instance.GroupingToolboxVM;
                Selector.SelectionChanged += GroupSelectionChanged;

        }

        /// <summary>
        /// Attaches the graph to panel column 0.  Should only be called within the PMView "." command handler
        /// after it loads.
        /// </summary>
        public void InitializePanel()
        {
            // Curves must be attached before a first curve can be selected, and bindings are
            // refreshed last so the view sees the new curves.
            AttachGraph();
            SelectFirstActiveCurve();
            View.UpdateBindingProperties();
        }

        /// <summary>
        /// Return the number of Filter/Curves applied to the graph.
        /// </summary>
        /// <param name="groupingVM">Grouping Element for which we need the number of Filter/Curves applied..</param>
        ///<returns>Returns the Filter/Curves as an Integer</returns>
        public int FilterCount(GroupingItemViewModel groupingVM)
        {
            // Counts curve map entries for the group and for every ancestor grouping. For example,
            // a group with 2 curves, a parent with 1 and a grandparent with none give 3; a null
            // group gives 0.
            if (groupingVM == null)
            {
                return 0;
            }

            var count = 0;
            Dictionary<int, GraphParamBase[]> curveMap;
            GroupEQMapping.TryGetValue(groupingVM.Model.GuidId, out curveMap);
            if (curveMap != null)
            {
                count += curveMap.Values.Count;
            }
            var parent = groupingVM.Parent as GroupingItemViewModel;
            while (parent != null)
            {
                GroupEQMapping.TryGetValue(parent.Model.GuidId, out curveMap);
                if (curveMap != null)
                {
                    count += curveMap.Values.Count;
                }
                parent = parent.Parent as GroupingItemViewModel;
            }

            return count;
        }

        /// <summary>
        /// Besides returning the map, this moves _curveMapping to the requested group when it
        /// exists. It returns null for an unknown GUID.
        /// </summary>
        public Dictionary<int, GraphParamBase[]> GetParameters(Guid modelId)
        {
            SetCurveMapping(modelId);
            Dictionary<int, GraphParamBase[]> returnValue;
            GroupEQMapping.TryGetValue(modelId, out returnValue);
            return returnValue;
        }

        /// <summary>
        /// True as soon as any bound gain state variable in the group's curves holds a nonzero
        /// value. The value is unboxed as float, and parameters whose gain is unbound are skipped.
        /// </summary>
        public static bool GroupHasNonZeroGain(Guid groupId)
        {
            Dictionary<int, GraphParamBase[]> curveMap;
            GroupEQMapping.TryGetValue(groupId, out curveMap);

            if (curveMap == null){return false;}

            foreach (var paramArray in curveMap.Values)
            {
                foreach (var graphParamBase in paramArray)
                {
                    var params1 = (PEQ_Params) graphParamBase;
                    if (params1._GainSVI.SV != null && (float) params1._GainSVI.SV.Value != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool GroupEQMapExists(Guid guid)
        {      
            // A group counts as having EQ only if it has a map entry and at least one nonzero
            // gain, so a group of flat curves returns false.
            return GroupEQMapping.ContainsKey(guid) && GroupHasNonZeroGain(guid);
        }
        public void Add(int index, GraphParamBase[] curveParams, Guid compositeGuid)
        {
            // If compositeGuid has no entry, _curveMapping stays on the previously looked-up group
            // and the curve is added there; Dictionary.Add throws when the index is already
            // present.
            SetCurveMapping(compositeGuid);

            if (curveParams != null)
            {
                _curveMapping.Add(index, curveParams);
            }
        }

        public void ClearCurveMapOfGroup(Guid guid)
        {
            // Clears the group's curves in place, so every other holder of that inner dictionary
            // sees the same empty map.
            if(SetCurveMapping(guid))
            {
                _curveMapping.Clear();
            }
        }

        public void DeleteGroupEQ(Guid guid)
        {
            // Removing a GUID that is not present does nothing.
            GroupEQMapping.Remove(guid);
        }

        /// <summary>
        /// Attaches the graph's state variables to the open group and associates the curves with parameters.
        /// </summary>
        private void AttachGraph()
        {
            // Builds the graph for the selected group: its own curves first, then ancestor curves,
            // then one flat curve per free band. The curve count is own curves plus ancestor
            // curves plus free bands, unless that total exceeds capacity.
            if (Selector.SelectedModel == null)
            {
                return;
            }
            //Number of free filters that will appear as a flat line. 
           var eqBandCount = NumberOfBandsAvailable;
            var  activeBCnt = FilterCount(Selector.SelectedVM) + eqBandCount;

            // The copy constructor throws on null, so the selected group must already have a map
            // entry, which ConfigureForSelectedGroup makes sure of.
            var allCurveParams = new Dictionary<int, GraphParamBase[]>(GetParameters(Selector.SelectedModel.GuidId));
            var maxAvailableHardwareFilterCount = allCurveParams.Count; //Get the number of filters on the hardware

            var parentCurveParamCount = 0;
            var parent = Selector.SelectedVM.Parent as GroupingItemViewModel;
            while (parent != null)
            {
                // Each GetParameters call also moves _curveMapping, so after this loop it can
                // refer to an ancestor's map.
                var cp = GetParameters(parent.Model.GuidId);
                if (cp != null && cp.Count > 0)
                {
                    parentCurveParamCount += cp.Count;                   
                }
                parent = parent.Parent as GroupingItemViewModel;
            }

            //if tuning is off there should only be flat curves drawn.
            bool clearCurveMap = false;
            // Capacity is the first band group's size minus the reserved bands. Example: 16 bands
            // give 11; with 4 own, 3 ancestor and 5 free curves, 12 > 11, so the group's own
            // curves are dropped and 3 + 5 = 8 curves are drawn. _eqBandData must hold at least
            // one group, or First() throws.
            if (maxAvailableHardwareFilterCount + parentCurveParamCount + eqBandCount > _eqBandData.First().Value.Count - RESERVED_BAND_COUNT)
            {          
                activeBCnt = eqBandCount + parentCurveParamCount; //Count with filter count on Parents and free filters count.
                ClearCurveMapOfGroup(Selector.SelectedModel.GuidId);
                clearCurveMap = true;
            }

            // The graph is sized to exactly activeBCnt curves, which the following loops fill in
            // order using qIndex.
            EQGraphSetupHelper.SetupEqGraph(EQGraph, activeBCnt);
            var qIndex = 0;
            if (allCurveParams.Count > 0 && !clearCurveMap)
            {
                // Own curves are drawn in blue starting at curve 0, and the call returns the next
                // free curve index.
                qIndex = View.AssignParametersAndConfigureCurve(qIndex, allCurveParams, Selector.SelectedModel, true, false, System.Drawing.Color.Blue);                
            }

            if (parentCurveParamCount > 0)
            {
                // Ancestor curves use a mostly transparent blue (alpha 50) so they stand apart
                // from the group's own curves.
                var pcolor = System.Drawing.Color.FromArgb(50, 86, 86, 255);

                 parent = Selector.SelectedVM.Parent as GroupingItemViewModel;
                 while (parent != null)
                 {
                     var cp = GetParameters(parent.Model.GuidId);
                     if (cp != null && cp.Count > 0)
                     {
                         qIndex = View.AssignParametersAndConfigureCurve(qIndex, cp, parent.Model, false, true, pcolor);
                     }
                     parent = parent.Parent as GroupingItemViewModel;
                 }                
            }

            var index = 0;

            EqBand eqband;
            // Assign EqBands to additional curves.
            while (eqBandCount > 0 && index < eqBandCount)
            {
                // The capacity argument is only a starting size for the list.
                var tempGp = new List<GraphParamBase>(eqBandCount);
                foreach (var bandGroup in _eqBandData.Values)
                {
                    eqband = bandGroup.AvailableBands[index] as EqBand;
                    if (eqband != null){
                        tempGp.Add(eqband.Parameters);
                    }
                }
                // The curve at qIndex must exist; the count set up above already includes these
                // free curves.
                View.ConfigureCurve(EQGraph.Channels[0].Curves[qIndex] as TeltaNexParametricEQCurve, tempGp, qIndex, null, true, false, System.Drawing.Color.Blue);                
                index++;
                qIndex++;
            }
         
        }

        /// <summary>
        /// Construct the state variables and spinner and LED view models for the given BandPass. 
        /// I broke each of them out into separate routines to make them easier to customize for each device. 
        /// </summary>
        /// <param name="bp"></param>
        private void AddBandpassMonitoringData(IBandpass bp)
        {
            // Only bandpasses that are channel data have a device key and channel number to look
            // up meter parameters, so any other kind is skipped.
            var cd = bp as IChannelData;
            if (cd == null)
            {
                return;
            }
            
            var ledState = PMAmplifierSVTableBasic.GetMonitorParameter(cd.DeviceKey, cd.ChannelNumber, PMMonitorParameterType.ClipIndicator);
            var meterState = PMAmplifierSVTableBasic.GetMonitorParameter(cd.DeviceKey, cd.ChannelNumber, PMMonitorParameterType.Level);
            var peakMeterState = PMAmplifierSVTableBasic.GetMonitorParameter(cd.DeviceKey, cd.ChannelNumber, PMMonitorParameterType.PeakLevel);
            var spinnerState = PMAmplifierSVTableBasic.GetMonitorParameter(cd.DeviceKey, cd.ChannelNumber, PMMonitorParameterType.PowerAttenuationSetting);
            if (spinnerState == null)
            {
                spinnerState = PMAmplifierSVTableBasic.GetMonitorParameter(cd.DeviceKey, cd.ChannelNumber, PMMonitorParameterType.Gain);
            }

            // The band type names the meter column; left HPF and LPF are merged into "L".
            var bandName = bp.Type.ToString();
            if (bp.Type == BandpassChannelTypes.LeftHPF || bp.Type == BandpassChannelTypes.LeftLPF)
            {
                bandName = "L";
            }

            BandpassMonitoringData monData;

            // A name already present gets this bandpass's clip, level and peak state variables
            // attached to its existing view models instead of a second column.
            if (BandpassMonitorMapping.ContainsKey(bandName))
            {
                monData = BandpassMonitorMapping[bandName];
                monData.ClipViewModel.Attach(new StateVariableItem(ledState));
                monData.MeterViewModel.Attach(new StateVariableItem(meterState));
                monData.PeakMeterViewModel.Attach(new StateVariableItem(peakMeterState));
                return;
            }

            // The level meter shows ticks on the left, and the peak meter has no ticks.
            var Led = MakeDefaultLedViewModel(ledState);
            var meter = MakeDefaultMeterViewModel(meterState, TickPlacement.Left);
            var peakMeter = MakeDefaultMeterViewModel(peakMeterState, TickPlacement.None);

            monData = new BandpassMonitoringData(bandName, Led, meter, peakMeter);
            BandpassMonitorMapping.Add(bandName, monData);
        }

        /// <summary>
        /// Default view model for a meter.
        /// </summary>
        private QMeterViewModel MakeDefaultMeterViewModel(Parameter parameter, TickPlacement placement)
        {
            // With TickPlacement.None, label width, tick length and tick thickness all become 0,
            // which gives the bare peak meter.
            QMeterViewModel vm = new QMeterViewModel(new QMeterModel())
            {
                Rotation = 0.0,
                TickPlacement = placement,
                PeakLineThickness = 2.0,
                ValueEquation = VEQSelect.Direct,
                LabelWidth = placement == TickPlacement.None ? 0 : 16.0,
                TickLength = placement == TickPlacement.None ? 0 : 3.0,
                TickThickness = placement == TickPlacement.None ? 0 : 1.0,
                LabelFontSize = 8.0,
                ApplyTickLabelUnits = false,
                Size = new Size(0.0, 0.0),
            };
            vm.Attach(new StateVariableItem(parameter));
            // Values below -40 are not shown on the meter scale.
            vm.Minimum = -40.0;
            // The gradient runs from bottom (0,1) to top (0,0), getting darker toward the top of
            // the bar.
            vm.FillBrush = new LinearGradientBrush(new GradientStopCollection(new List<GradientStop>()
            {
               new GradientStop(Color.FromRgb(  100,  149, 237), .4),
               new GradientStop(Color.FromRgb( 22,  87, 204), 0.7),
               new GradientStop(Color.FromRgb( 5,  59, 154), 1.0),
            }), new System.Windows.Point(0, 1), new System.Windows.Point(0, 0));
            return vm;
        }

        /// <summary>
        /// Default view model for a spinner.
        /// </summary>
        private QSpinnerViewModel MakeDefaultSpinnerViewModel(Parameter parameter)
        {
            // A vertical spinner stepping by 0.5; in show mode its repeat interval is set to 700.
            var vm = new QSpinnerViewModel(new QSubrangedModel())
            {
                Orientation = System.Windows.Controls.Orientation.Vertical,
                Size = new System.Windows.Size(40.0, 50.0),
                Foreground = new SolidColorBrush(Color.FromArgb(255, 208, 208, 208)),
                InterfaceType = BumpInterface.LeftRight,
                Increment = 0.5,
                ValueEquation = VEQSelect.Direct,
                DisplayUnits = false,
                FontFamily = new System.Windows.Media.FontFamily("Segoe UI"),
            };
             vm.Attach(new StateVariableItem(parameter));
             if(_stateMachine.IsInMode(PMMainWorkflow.Show)){
                 vm.Interval = 700;
             }
             return vm;
        }

        /// <summary>
        /// Default view model for an LED.
        /// </summary>
        private QIndicatorViewModel MakeDefaultLedViewModel(Parameter parameter)
        {
            // A 16x16 indicator: bit value 0 shows black and 1 shows red, chosen by BitSelect on
            // the clip state variable.
            var vm = new QIndicatorViewModel(new QMultiParameterModel())
            {
                Size = new System.Windows.Size(16.0, 16.0),

            };
            var ledItems = new List<Components.ViewModels.DiscreteItem>() {
                new RangedItem(System.Windows.Media.Colors.Black, 0, 0),
                new RangedItem(System.Windows.Media.Colors.Red, 1, 1)
            };
            vm.UpdateItems(ledItems);
            vm.ValueEquation = VEQSelect.BitSelect;
            vm.Attach(new StateVariableItem(parameter));
            return vm;
        }

        private void GroupSelectionChanged(bool isDelaySpinnerEnabled)
        {
            // When the previous selection was invalid its data was never attached, so nothing is
            // detached.
            if (!View.IsPreviousGroupSelectionInvalid)
            {
                DetachEqGraph();
            }
            // A missing or non-tunable selection marks the view invalid and disables the editor
            // and graph buttons, leaving the graph without bands.
            if ((Selector.SelectedModel == null) || !Selector.IsValidEQTuningSelection)
            {
                View.IsPreviousGroupSelectionInvalid = true;
                View.UpdateBindingProperties();
                View._eqFilterEditor.EnableControls(false);
                View._graphButtons.EnableControls(false);
            }
            else
            {
                View.IsPreviousGroupSelectionInvalid = false;
                // Same order as InitializeView: load data, attach curves, then set button states.
                ConfigureForSelectedGroup();
                InitializePanel();
                EnableOrDisableControls();
            }
            RefreshDelayControl();
            // The delay spinner is enabled only when the new group allows delay and master enable
            // is on.
            DelaySpinnerVM.IsEnabled = isDelaySpinnerEnabled && MasterEnableOn;
            IsDelayEnabled = isDelaySpinnerEnabled;
            NotifyOfPropertyChange(() => IsDelayEnabled);
            // Loaded last, because it may turn delay off again when the group has no delay state
            // variables.
            LoadDelayStateVariables();
        }

        private void LoadDelayStateVariables()
        {
            // Coarse-delay value and bypass state variables come from the selected group's
            // bandpasses; with no bandpasses both lists are emptied.
            if (Selector != null && Selector.SelectedModel != null && Selector.SelectedModel.Bandpasses != null && Selector.SelectedModel.Bandpasses.Count > 0)
            {
                DelaySpinnerVM.StateVariableItems = DelayControlsHelpers.GetSVs(Selector.SelectedModel.Bandpasses, PMMonitorParameterType.CourseDelayValue);
                _selectedVMCourseDelayBypassSVs = DelayControlsHelpers.GetSVs(Selector.SelectedModel.Bandpasses, PMMonitorParameterType.DelayBypass);
            }
            else
            {
                DelaySpinnerVM.StateVariableItems.Clear();
                _selectedVMCourseDelayBypassSVs.Clear();
            }

            // With neither value nor bypass state variables there is nothing to drive, so delay is
            // disabled whatever the caller asked for.
            if (DelaySpinnerVM.StateVariableItems.Count == 0 && _selectedVMCourseDelayBypassSVs.Count == 0)
            {
                IsDelayEnabled = false;
                DelaySpinnerVM.IsEnabled = false;
                NotifyOfPropertyChange(() => IsDelayEnabled);
            }
        }

        private void RefreshDelayControl()
        {
            // The spinner is shown only while the EQ controls are hidden, that is during the
            // purge-filter measurement step.
            DelaySpinnerVM.IsVisible = !AreEQControlsVisible;
            NotifyOfPropertyChange(() => DelaySpinnerVM.IsVisible);
        }

        /// <summary>
        /// Performs the appropriate calls to select first curve.
        /// </summary>
        private void SelectFirstActiveCurve()
        {
            // Selects the first selectable curve that has no group GUID or belongs to the selected
            // group, so ancestor curves are skipped. If none matches, curve 0 is selected.
            if (!EQGraph.Channels.Any())
            {
                return;
            }

            var index = 0;
            EQGraph.SetSelectedChannel(0, null);
            for (var i = 0; i < EQGraph.Channels[0].Curves.Length; i++)
            {
                var curve = EQGraph.Channels[0].Curves[i] as TeltaNexParametricEQCurve;
                if (curve == null || !curve.IsSelectable)
                {
                    continue;
                }

                if (curve.CompositeGuid != Guid.Empty)
                {
                    if (curve.CompositeGuid.CompareTo(Selector.SelectedModel.GuidId) != 0)
                    {
                        continue;
                    }
                }
                index = i;
                break;
            }
            EQGraph.SetSelectedCurve(index, 0, null);
        }
        #endregion

        #region panel display values

        public string BandpassLabelString
        {
            get{return "BANDPASSES";}
        }

        private void InitializeMeterPanelStatus()
        {
            // Reapplies the shared collapsed flag so a new panel opens with the same meter width
            // as the others.
            ExpandCollapseMeterPanel(EQTuningPanelView.IsCollapsed);
        }

        #endregion

        #region mode-specific panel display settings (put into their own class eventually).

        public void SetMode()
        {
            // Show mode takes precedence; in neither show nor tune or amplifier-on mode the panel
            // keeps its current settings.
            if (_stateMachine.IsInMode(PMMainWorkflow.Show))
            {
                ConfigureTuningPanelForShowMode();
            }            
            else if(_stateMachine.IsInMode(PMOnlineControl.AmplifierON) || _stateMachine.IsInMode(PMMainWorkflow.Tune))
            {
                ConfigureTuningPanelForTuneMode();
            }
        }

        private void ConfigureTuningPanelForShowMode()
        {
            // Show mode uses fine 0.1 steps with up/down bumping, a fixed 120 repeat interval and
            // a 0.1 drag step, and hides delete-all.
            EqFilterEditor.ConfigureGain(new List<EqFilterEditor> { View._eqFilterEditor}, BumpInterface.UpDown, 0.1);
            View._eqFilterEditor.SetControlIncrements(0.1);
            View._eqFilterEditor.SetSpinnerInterval(120);
            IsGraphHitTestVisible = true;
            DisableNubbins = false;
            DragDelta = 0.1f;
            View._graphButtons.CollapseDeleteAll();
        }

        private void ConfigureTuningPanelForTuneMode()
        {
            // Tune mode uses 0.5 steps with left/right bumping, the system keyboard repeat speed
            // and a 1.0 drag step, and restores delete-all.
            EqFilterEditor.ConfigureGain(new List<EqFilterEditor> { View._eqFilterEditor }, BumpInterface.LeftRight, 0.5);
            View._eqFilterEditor.SetControlIncrements(0.5);
            View._eqFilterEditor.SetSpinnerInterval(SystemParameters.KeyboardSpeed);
            IsGraphHitTestVisible = true;
            DisableNubbins = false;
            DragDelta = 1.0f;
            View._graphButtons.RestoreDeleteAll();
            View._graphButtons.EnableControls(true);
        }

        /// <summary>
        /// Enable the buttons if there are filters in the group or, the selected group is a valid EQ Group to tune.
        /// Buttons will be disabled, If the group selected is Venue or, If the Graph is not Linked to the Group selected.
        /// </summary>
        public void EnableOrDisableControls()
        {
            // A new filter needs at least one free band in every band group.
            View._graphButtons._newFilterButton.IsEnabled = !(NumberOfBandsAvailable == 0);

            // While the graph is not bound to controls, both the editor and the graph buttons stay
            // disabled.
            if (EQGraph.ControlAttachMode == ControlAttachMode.Unbound)
            {
                View._eqFilterEditor.EnableControls(false);
                View._graphButtons.EnableControls(false);
            }
            else
            {
                View._eqFilterEditor.EnableControls(true);
                View._graphButtons._bypassAllButton.IsEnabled =
                View._graphButtons._deleteAllButton.IsEnabled =
                View._graphButtons._frequencyLockButton.IsEnabled = true;

                // The group named "Venue" never allows copy or paste-all, and the return also
                // skips the single-curve paste update.
                if (Selector != null && Selector.SelectedModel != null && Selector.SelectedModel.Name == VENUE)
                {
                    View._graphButtons._copyAllButton.IsEnabled = false;
                    View._graphButtons._pasteAllButton.IsEnabled = false;
                    return;
                }

                // When free bands equal MaxBandCount no band is in use, so there is nothing to
                // copy; for example, 11 free of 11 disables copy-all.
                View._graphButtons._copyAllButton.IsEnabled = !(NumberOfBandsAvailable == MaxBandCount);
                // Paste-all depends on an earlier copy-all, and single paste depends on a curve
                // held by the graph.
                View._graphButtons._pasteAllButton.IsEnabled = View._graphButtons.IsCopied;
                View._eqFilterEditor._pasteButton.IsEnabled = !(EQGraph.CopiedCurve == null);
            }
        }
        #endregion mode-specific panel display settings.

        #region IPanelViewModel

        public IWindowRemote Remote
        {
            get { return _remote; }
        }

        #endregion

        #region IWindowViewModel
        /// <summary>
        /// The default window settings.
        /// </summary>
        public DockManagerSettings DefaultDisplaySettings
        {
            // Default docking puts the panel unpinned.
            get { return new DockManagerSettings(true, Infragistics.Windows.DockManager.PaneLocation.Unpinned, true, true); }
        }

        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.FirstClass; }
        }

        public IVenueElementKey AssociatedElementKey { get { return null; } }

        public bool ReplacesViewsOfSameOrder { get { return false; } }

        #endregion IWindowViewModel

        #region IExternalClosePermission
        public bool CustomVisibilityCondition
        {
            get{return true;}
        }
        #endregion IExternalClosePermission
        #region Serialization

        /// <summary>
        /// Writes EQGroupMapping, then one GroupMapping per GUID and one CurveMapping per curve
        /// index. Only PEQ_Params entries are written inside it, so a curve with no PEQ_Params is
        /// stored as an empty CurveMapping.
        /// </summary>
        public static void WriteEQMapping(System.Xml.XmlTextWriter writer)
        {
            writer.WriteStartElement("EQGroupMapping");
            foreach (var groupMap in GroupEQMapping)
            {
                writer.WriteStartElement("GroupMapping");
                writer.WriteAttributeString("Guid", groupMap.Key.ToString());
                foreach (var curveMap in groupMap.Value)
                {
                    writer.WriteStartElement("CurveMapping");
                    writer.WriteAttributeString("CurveIndex", curveMap.Key.ToString());
                    // Filter out Base class and Eqband object, Save only PEQ_Params class objects since those are the only dynamic ones.
                    foreach (var aparam in curveMap.Value.OfType<PEQ_Params>())
                    {
                        aparam.ToXml(writer);
                    }
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Replaces the whole static map with the XML content. A malformed GUID or index throws,
        /// and a repeated GUID or curve index throws on Add. _curveMapping is not repointed here,
        /// so it keeps referring to the old inner dictionary until the next SetCurveMapping.
        /// </summary>
        public static void ReadEQMapping(System.Xml.Linq.XElement root)
        {
            GroupEQMapping.Clear();
            foreach (var groupMap in root.Elements("GroupMapping"))
            {
                var guid = new Guid(groupMap.Attribute("Guid").Value);
                var curveMap = new Dictionary<int, GraphParamBase[]>();
                var paramList = new List<GraphParamBase>();
                foreach (var curvemap in groupMap.Elements("CurveMapping"))
                {
                    paramList = new List<GraphParamBase>();
                    var qindex = Convert.ToInt32(curvemap.Attribute("CurveIndex").Value);
                    // Every EqParameters element becomes a new PEQ_Params, kept in document order.
                    foreach (var eqmap in curvemap.Elements("EqParameters"))
                    {
                        var p = new PEQ_Params();
                        p.FromXml(eqmap);
                        paramList.Add(p);
                    }
                    curveMap.Add(qindex, paramList.ToArray());
                }
                GroupEQMapping.Add(guid, curveMap);
            }
        }

        #endregion

        #region  IHandle<ISessionChangedMessage> implementation
        public void Handle(ISessionChangedMessage message)
        {
            // After a session change the panel is enabled only if the current user may use EQ
            // tuning.
            IsEnabled = PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.EQTuning);
        }
        #endregion

        #region IHandleModeChanged<IModeEnteredMessage> implementation
        public void Handle(IModeEnteredMessage message)
        {
            if (message == null)
            {
                return;
            }

            // Entering the configure mode refreshes button states from the current band counts.
            if(message.CallingMode.Equals(PMModeFunctions.ConfigureEQTuningPanel))
            {
                EnableOrDisableControls();
            }

            if (message.CallingMode.Equals(PMMeasurementShow.PurgeFilter))
            {
                // During purge filter the EQ controls are hidden and the delay state variables are
                // reloaded for the spinner that replaces them.
                EQGraph.AreEQCurvesNeededForMeasurement = false;
                NotifyOfPropertyChange(() => AreEQControlsVisible);
                LoadDelayStateVariables();
            }
            else if(message.CallingMode.Equals(PMMeasurementShow.TransferCurve) || message.CallingMode.Equals(PMMeasurementShow.EQCurveLoopDone))
            {
                //When measurements begin display all the controls.
                EnableOrDisableControls();
                // Transfer-curve and EQ-loop measurements switch the graph to high-performance
                // drawing and force a redraw.
                EQGraph.DoHighPerformanceDrawing = true;
                EQGraph.InvalidateEx();
            }

            // Runs for every message, so spinner visibility always matches the EQ controls after a
            // mode change.
            RefreshDelayControl();
        }
        #endregion

        #region IHandleModeChanged<IModeLeftMessage> implementation
        public void Handle(IModeLeftMessage message)
        {
            // Leaving purge filter brings the EQ controls back and hides the delay spinner.
            if (message.CallingMode.Equals(PMMeasurementShow.PurgeFilter))
            {
                EQGraph.AreEQCurvesNeededForMeasurement = true;
                NotifyOfPropertyChange(() => AreEQControlsVisible);
                RefreshDelayControl();
            }
            else if (message.CallingMode.Equals(PMMeasurementShow.TransferCurve) || message.CallingMode.Equals(PMMeasurementShow.EQCurveLoopDone))
            {
                //When measurements end undo
                EQGraph.DoHighPerformanceDrawing = false;
                EQGraph.InvalidateEx();
                RefreshDelayControl();
            }
            //During Online tuning, when ever a tune mode or option is exited this code is evaluated to disable eq graph.
            if (message.CallingMode.Equals(PMOnlineControl.AmplifierON) && !message.ModesEntered.Contains(PMMainWorkflow.Tune))
            {
                DetachEqGraph();
            }

        }
        #endregion

        #region IHandle<UserGroupEvent> Members
        public void Handle(UserGroupEvent message)
        {
            // A deleted user group resets the curves on the currently selected graph channel.
            if (message != null && message.Mode == Modes.Deleted)
            {
                ResetEQChannel(EQGraph.SelectedChannel);
            }
        }
        #endregion

        private void RefreshDelayTextAndColor()
        {
            // Green with ON when master enable is on, gray with OFF when it is off.
            MasterEnableColor = (_masterEnableOn) ? _onColor : _offColor;
            MasterButtonText = (_masterEnableOn) ? ON_TEXT : OFF_TEXT;
         	
        }

    }
}
