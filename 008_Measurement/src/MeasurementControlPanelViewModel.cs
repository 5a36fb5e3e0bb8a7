using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Measurement.Messages;
using Utilities;
using Utilities.Tools;
using Controls;
using TELTANEX.VALRIBEX.Controls;
using Infragistics.Windows.DockManager;
using PMComponents.Interfaces;
using PMComponents.ViewModels;

namespace Measurement
{
    /// <summary>
    /// Data and Methods measurement that link the View and the Model
    /// together for Measurement Control Panel View. Use WPF 
    /// INotifyPropertyChanged to notify view items are changed.
    /// </summary>
    public class MeasurementControlPanelViewModel : AuxiliaryScreen, IMeasurementControlPanelViewModel, IHaveDockingPrecedence,
                                                    IHandle<MeasurementChannelAdded>, IHandle<MsrmtActiveGroupChanged>, IHandle<MeasurementGroupAdded>,
                                                    IHandle<MeasurementAllGroupsAdded>, IHandle<MsrmtGroupsCleared>, IHandle<MeasurementAveragingChanged>,
                                                    IHandle<MsrmtRunningStatusChangedEvent>, IHandle<ResetMsrmtControlPanel>, IHandleModeChanged<IModeEnteredMessage>,
                                                    IHandleModeChanged<IModeLeavingMessage>, IHandle<MsrmtCohSettingsChanged>, IHandle<MsrmtChannelsPopulated>, 
                                                    IHandle<UpdateMsrmtDisplayGraph>, IHandle<FileClearEvent>, IDisposable
    {
        private const byte RED_COLOR_COMPONENT = 255;
        private const byte GREEN_COLOR_COMPONENT = 255;
        private const byte BLUE_COLOR_COMPONENT = 255;
        private const string DEFAULT_OFFSET = "0";
        /// <summary>
        /// These named colors repeat the values that appear as literals in CHANNEL_COLORS and
        /// TRACE_COLORS below; the arrays do not reference the constants, so changing a constant
        /// here does not change the colors that are handed out.
        /// </summary>
        private const string INDIA_GREEN = "#FF019905";
        private const string BRANDEIS_BLUE = "#FF3365F4";
        private const string RED_VIOLET = "#FFD00154";
        private const string INDIGO = "#FF6D00C4";
        private const string TANGERINE = "#FFF55D00";
        private const string DARK_BLUE = "#FF1313F6";
        private const string FUCHSIA = "#FFF700F7";
        private const string TURKEY_RED = "#FF912841";
        private const string PURPLE = "#FF911883";
        private const string CERISE = "#FFF92B7F";
        private const string HELIOTROPE = "#FFAD3777";
        private const string SAPPHIRE = "#FF074891";
        private const string TEAL = "#FF067360";
        private const string MAROON = "#FF801D11";
        private const string GLAUCOUS = "#FF33607D";
        private const string SALMON_PINK = "#FFA9544F";
        private const string HOOKERS_GREEN = "#FF446044";
        private const string DARK_GOLDENROD = "#FF8C5F02";
        private const string PINK_ROSE = "#FF6578A7";
        private const string AQUAMARINE = "#FF3EA482";
        private const string INTERNATIONAL_ORANGE = "#FFA3360F";
        private const string BLUE_GRAY = "#FF6A1F98";
        private const string MOSS_GREEN = "#FF736E02";
        private const string SEA_GREEN = "#FF048C3E";
        private const string TANGELO = "#FFD23B00";
        private const string ELECTRIC_INDIGO = "#FF6A1F98";
        private const string JUNGLE_GREEN = "#FF00C0C0";
        private const string BITTERSWEET = "#FFFB8580";
        private const string LIGHT_INDIGO = "#FF9318CF";
        private const string LIME = "#FFC9C900";
        private const string BLUE = "#FF0F2292";
        private const string MINT = "#FF67A776";
        private const string EGGPLANT = "#FF774664";
        private const string ROSSO_CORSA = "#FFC90000";
        private const string CYAN = "#FF00BAF8";
        private const string ASPARAGUS = "#FFB8B268";
        private const string MAJORELLE_BLUE = "#FF9736C8";
        private const string RASPBERRY = "#FFFC1491";
        private const string DARK_RED = "#FFAD2A2A";
        private const string DUKE_BLUE = "#FF0000CA";
        private const string BABY_BLUE = "#FFAAD9DF";
        private const string BROWN = "#FF8C4614";
        private const string STEEL_BLUE = "#FF4782B3";
        private const string CORAL = "#FFFB6449";
        private readonly IWindowRemote _remote;
        private readonly IEventAggregator _events;
        private readonly INodeAggregator _nodeAggregator;
        private readonly IStateMachine _stateMachine;
        private readonly ICommonRemoteFactory _commonRemoteFactory;
        private readonly IWindowGovernor _windowGovernor;
        private readonly IMeasurementFindDelayViewModel _findDelayViewModel;
        private readonly IMeasurementCaptureTraceViewModel _captureTraceViewModel;
        private readonly IChannelTraceInfoViewModel _channelInfoViewModel;
        private readonly IMeasurementMessageManager _msrmtManager;
        private readonly IMeasurementCurveManager _msrmtCurveManager;
        private readonly IMeasurementSettingModel _msrmtSettingsModel;
        /// <summary>
        /// Passed on to every MeasurementParamViewModel built for an added channel.
        /// </summary>
        private ISAPIConnectionManager _commManager;
        /// <summary>
        /// The three option lists are built once in the constructor and never change afterwards;
        /// the views bind to them as fixed choice lists.
        /// </summary>
        private List<SAPI_SMOOTH> _smoothingOptions;
        private List<SAPI_BAND> _bandingOptions;
        private SAPI_AVERAGE _selectedAverage;
        private List<SAPI_AVERAGE> _averagingOptions;
        private IMeasurementParamViewModel _selectedChannel;
        private string _signalName;
        private float _signalLevel;
        /// <summary>
        /// Mirrors the generator state last reported by the manager; when the source is discovered
        /// the setter only sends start/stop requests and this field changes in UpdateSigGenStatus.
        /// </summary>
        private bool _isSigGenOn;
        private ObservableCollection<ITrace> _capTraces;
        private EQTuningPanelViewModel _eqTuningPanelVM;
        private IMeasurementGroup _selectedGroup;
        private string _liveMsrmtOnOffText;
        /// <summary>
        /// Measurement type seen at the last group refresh; mode entry compares it with the
        /// manager's current type to decide whether groups and channels must be requested again.
        /// </summary>
        private SAPI_GROUP_TYPE _previousMeasurmentType;
        /// <summary>
        /// Name of the channel selected when a transfer-function mode was last left;
        /// RetainChannelSelectionIfPresent uses it to re-select that channel.
        /// </summary>
        private string _selectedChannelXerMode;
        /// <summary>
        /// Same as the field above, but for the RTA mode.
        /// </summary>
        private string _selectedChannelInSpecMode;
        private ITrace _selectedTrace;
        /// <summary>
        /// Ten channel colors, picked by GetDefaultChannelColor as Channels.Count modulo the array
        /// length, so the eleventh channel reuses the first color.
        /// </summary>
        private readonly string[] CHANNEL_COLORS = { "#FF019905", "#FF3365F4", "#FFD00154", "#FF6D00C4", "#FFF55D00", "#FF1313F6", "#FFF700F7", "#FF912841", "#FF911883", "#FFF92B7F" };
        /// <summary>
        /// Thirty-four trace colors, picked by GetDefaultTraceColor as the captured-trace count
        /// modulo the array length.
        /// </summary>
        private readonly string[] TRACE_COLORS = { "#FFAD3777", "#FF074891", "#FF067360", "#FF801D11", "#FF33607D", "#FFA9544F", "#FF446044", "#FF8C5F02", "#FF6578A7", "#FF3EA482",
                                                    "#FFA3360F", "#FF6A1F98", "#FF736E02", "#FF048C3E", "#FFD23B00", "#FF6A1F98", "#FF00C0C0", "#FFFB8580", "#FF9318CF", "#FFC9C900",
                                                    "#FF0F2292", "#FF67A776", "#FF774664", "#FFC90000", "#FF00BAF8", "#FFB8B268", "#FF9736C8", "#FFFC1491", "#FFAD2A2A", "#FF0000CA",
                                                    "#FFAAD9DF", "#FF8C4614", "#FF4782B3", "#FFFB6449" };
        /// <summary>
        /// Snapshot of the channel infos shown when a transfer-function mode was left; when the
        /// same channel is added again its info is looked up here by name and group and handed to
        /// the new channel view-model.
        /// </summary>
        private List<IMeasurementInfo> _listofXerChannelInfos = new List<IMeasurementInfo>();
        private List<IMeasurementInfo> _listofSpecChannelInfos = new List<IMeasurementInfo>();
        // Dictionary used to hold the smoothing assigned to each Xfer Group so when selecting it retains its smoothing
        private Dictionary<string, SAPI_SMOOTH> _xferGroupMagSmoothings = new Dictionary<string, SAPI_SMOOTH>();
        /// <summary>
        /// Phase smoothing per transfer-function group name, paired with the magnitude dictionary
        /// above; both are seeded when a group is first added and read back when that group becomes
        /// active again.
        /// </summary>
        private Dictionary<string, SAPI_SMOOTH> _xferGroupPhaseSmoothings = new Dictionary<string, SAPI_SMOOTH>();

        /// <summary>
        /// Stores the dependencies, builds the option lists and subscribes to aggregator events and
        /// to the three control-panel modes; channel and group collections start empty and are
        /// filled later by event handlers.
        /// </summary>
        public MeasurementControlPanelViewModel(IEventAggregator events, INodeAggregator nodeAggregator,
                                                IStateMachine stateMachine, ICommonRemoteFactory commonRemoteFactory,
                                                IWindowGovernor windowGovernor, IMeasurementMessageManager msrmtManager, ISAPIConnectionManager commManager,
                                                IEQTuningPanelViewModel eqTuningPanelVM, IMeasurementCurveManager msrmtCurveManager, IMeasurementSettingModel msrmtSettingsModel,
                                                IMeasurementFindDelayViewModel findDelayViewModel, IChannelTraceInfoViewModel channelInfoViewModel, 
                                                IMeasurementCaptureTraceViewModel captureTraceViewModel)
        {
            GuardClause.Confirm("Measurement ControlPanel ViewModel",
                                events, nodeAggregator, stateMachine, commonRemoteFactory, 
                                windowGovernor, msrmtManager, commManager, eqTuningPanelVM, 
                                msrmtCurveManager, msrmtSettingsModel, findDelayViewModel, channelInfoViewModel,
                                captureTraceViewModel);

            _events = events;
            _nodeAggregator = nodeAggregator;
            _stateMachine = stateMachine;
            _commonRemoteFactory = commonRemoteFactory;
            _windowGovernor = windowGovernor;
            _findDelayViewModel = findDelayViewModel;
            _channelInfoViewModel = channelInfoViewModel;
            _captureTraceViewModel = captureTraceViewModel;
            _msrmtManager = msrmtManager;
            _commManager = commManager;
            // Stored as the concrete type because EQGraph is reached through it; the as-cast
            // yields null for any other implementation of the interface.
            _eqTuningPanelVM = eqTuningPanelVM as EQTuningPanelViewModel;
            _msrmtCurveManager = msrmtCurveManager;
            _msrmtSettingsModel = msrmtSettingsModel;
            DisplayName = "Control Panel";
            // The factory receives a callback returning this instance rather than the instance
            // itself.
            _remote = commonRemoteFactory.CreateRemote(() => this);

            // Capture is allowed only while IsCaptureEnabled is true, which is why the handlers
            // below keep raising change notifications for IsCaptureEnabled.
            MeasCaptureTraceCommand = new RelayCommand(param =>CaptureTrace(), p => IsCaptureEnabled);

            _events.Subscribe(this);
            // Subscribing to these modes is what routes IModeEnteredMessage and
            // IModeLeavingMessage for them to the Handle overloads below.
            _stateMachine.Subscribe(this, PMMeasurementShow.Control_Panel_Lei);
            _stateMachine.Subscribe(this, PMMeasurementShow.Control_Panel_RTA);
            _stateMachine.Subscribe(this, PMMeasurementShow.Trf_Fun_Graph_and_Control_Panel);

            Channels = new ObservableCollection<IMeasurementParamViewModel>();
            DisplayedGroups = new ObservableCollection<IMeasurementGroup>();

            CreateAndPopulateSmoothingOptions();
            CreateAndPopulateAveragingOptions();
            CreateAndPopulateBandingOptions();

            // Averaging starts at NONE locally; it is only replaced from the manager when a
            // MeasurementAveragingChanged event for the selected group's type arrives.
            _selectedAverage = SAPI_AVERAGE.NONE; //default average to NNONE
            // Taking the manager's current type here means the first mode entry refreshes groups
            // only if Channels is empty or the type has since changed.
            _previousMeasurmentType = _msrmtManager.SelectedMeasurementType;
            //Init the siggen name to noise
            _signalName = "Noise";
            _capTraces = new ObservableCollection<ITrace>();
            _signalLevel = 0;
        }

        /// <summary>
        /// The remote used to interact with this view (name, snapping, menu, etc.)
        /// </summary>
        public IWindowRemote Remote { get { return _remote; } }

        #region IHaveDockingPrecedence Implementation

        /// <summary>
        /// Every view has to have a default display setting that sets if it
        /// canDock, AutoHides, CanFloat, CloseButton, maximized, and pinned
        /// </summary>
        public DockManagerSettings DefaultDisplaySettings
        {
            get
            {
                return new DockManagerSettings(true, PaneLocation.DockedTop, true, true, false, false, false, false, null);
            }
        }

        /// <summary>
        /// Each view has a predefined display order (i.e. when adding to a dock pane,
        /// it will try to find it's place based on this display order)
        /// </summary>
        public DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.Measurement; }
        }

        /// <summary>
        /// Defines if the view should replace any others when being docked of the same DocumentOrderOption
        /// </summary>
        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }
        
        /// <summary>
        /// Defines what venue element this docking view should be to it's location.
        /// If null, there is no certainty that the docking view will come back in the same place
        /// </summary>
        public IVenueElementKey AssociatedElementKey
        {
            get { return null; }
        }
        #endregion

        /// <summary>
        /// Only empties the captured-trace list; the traces themselves are not disposed here.
        /// </summary>
        public void Dispose()
        {
            _capTraces.Clear();
        }

        /// <summary>
        /// True as soon as the manager holds at least one measurement group; the signal-generator,
        /// pause and find-delay actions are gated on it.
        /// </summary>
        public bool IsSmaartDiscovered
        {
            get
            {
                return _msrmtManager.MsrmtGroups.Count() > 0;
            }
        }

        public ObservableCollection<IMeasurementParamViewModel> Channels { get; set; }

        /// <summary>
        /// Changing the selection flips IsSelected on the old and new channel, tags the new one as
        /// the most recent selection, tells the curve manager and redraws the EQ graph; assigning
        /// the same channel again does nothing.
        /// </summary>
        public IMeasurementParamViewModel SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                if (value != _selectedChannel)
                {
                    IMeasurementParamViewModel prevSelSource = _selectedChannel;
                    IMeasurementParamViewModel newSelSource = value;

                    if (prevSelSource != null)
                    {
                        prevSelSource.IsSelected = false;
                    }
                    if (newSelSource != null)
                    {
                        newSelSource.IsSelected = true;
                    }

                    // The field is assigned before SetRecentSelectionType because that method
                    // reads SelectedChannel; in the other order the previously selected channel
                    // would be tagged.
                    _selectedChannel = value;
                    SetRecentSelectionType(RecentSelectionType.Measurement);
                    _msrmtCurveManager.SetSelectedChannel(_selectedChannel);
                    _eqTuningPanelVM.EQGraph.InvalidateEx();

                    NotifyOfPropertyChange(() => IsCaptureEnabled);
                    NotifyOfPropertyChange(() => SelectedChannel);
                }
            }
        }
        
        public ObservableCollection<IMeasurementGroup> DisplayedGroups { get; set; }

        /// <summary>
        /// The setter never assigns _selectedGroup; it clears the local channel list and asks the
        /// manager to switch groups, and the field is set only when the resulting
        /// MsrmtActiveGroupChanged event arrives. Null or the already selected group is ignored.
        /// </summary>
        public IMeasurementGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                if (value != null && _selectedGroup != value)
                {
                    // Cleared before the requests go out so that channels of the new group,
                    // delivered through MeasurementChannelAdded, are not rejected as duplicates of
                    // the old list.
                    Channels.Clear();
                    _msrmtManager.RemoveGroupChannels(value.Name);
                    _msrmtManager.SetActiveMeasGroup(value.GroupType, value.Name);
                    _msrmtManager.RequestActiveGroup(value.GroupType);
                    _msrmtManager.RequestGroupStatus(value.GroupType, value.Name);
                }
            }
        }

        public List<SAPI_SMOOTH> SmoothingOptions
        {
            get
            {
                return _smoothingOptions;
            }
        }

        public List<SAPI_BAND> BandingOptions
        {
            get
            {
                return _bandingOptions;
            }
        }

        /// <summary>
        /// The band is held by the manager, not by this class; a change also recomputes whether the
        /// RTA bar separators are shown.
        /// </summary>
        public SAPI_BAND SelectedBand
        {
            get
            {
                return _msrmtManager.SpecBand;
            }
            set
            {
                if (value != _msrmtManager.SpecBand)
                {
                    _msrmtManager.SpecBand = value;
                    UpdateRTABarSeperatorVisiblity();
                    NotifyOfPropertyChange(() => SelectedBand);
                }
            }
        }

        public List<SAPI_AVERAGE> AveragingOptions
        {
            get
            {
                return _averagingOptions;
            }
        }

        /// <summary>
        /// Reads phase smoothing in the transfer-function graph mode and magnitude smoothing in
        /// every other mode, and NONE while no group is selected.
        /// </summary>
        public SAPI_SMOOTH SelectedSmooth
        {
            get
            {
                if (SelectedGroup == null)
                {
                    return SAPI_SMOOTH.NONE;
                }

                if (_stateMachine.IsInMode(PMMeasurementShow.Trf_Fun_Graph_and_Control_Panel))
                {
                    return SelectedGroup.SelectedPhaseSmooth;
                }
                else
                {
                    return SelectedGroup.SelectedMagSmooth;
                }
            }
            // Each write is also recorded per group name so the value comes back when the group is
            // re-selected; in modes other than the two checked here the value is not stored,
            // though the change notification still fires.
            set
            {
                if (SelectedGroup != null)
                {
                    if (_stateMachine.IsInMode(PMMeasurementShow.Trf_Fun_Graph_and_Control_Panel))
                    {
                        _xferGroupPhaseSmoothings[SelectedGroup.Name] = value;
                        SelectedGroup.SelectedPhaseSmooth = value;
                    }
                    else if (_stateMachine.IsInMode(PMMeasurementShow.Control_Panel_Lei))
                    {
                        _xferGroupMagSmoothings[SelectedGroup.Name] = value;
                        SelectedGroup.SelectedMagSmooth = value;
                    }
                    NotifyOfPropertyChange(() => SelectedSmooth);
                }
            }
        }

        /// <summary>
        /// A new value is sent to the manager for the selected group together with the selected
        /// channel's name, or an empty name when no channel is selected.
        /// </summary>
        public SAPI_AVERAGE SelectedAverage
        {
            get
            {
                return _selectedAverage;
            }
            set
            {
                if (_selectedAverage.Equals(value) == false)
                {
                    _selectedAverage = value;
                    var channelName = SelectedChannel != null ? SelectedChannel.ChannelInfo.Name : string.Empty;

                    _msrmtManager.SendAverageVal(SelectedGroup, channelName, _selectedAverage);
                    NotifyOfPropertyChange(() => SelectedAverage);
                }
            }
        }

        /// <summary>
        /// The getter recomputes the text from the manager on every read, giving Resume while live
        /// measurement is off and Pause while it is running.
        /// </summary>
        public string LiveMsrmtOnOffText
        {
            get
            {
                if (_msrmtManager.IsLiveMsrmtOff)
                {
                    _liveMsrmtOnOffText = "Resume";
                }
                else
                {
                    _liveMsrmtOnOffText = "Pause";
                }

                return _liveMsrmtOnOffText;
            }
            set
            {
                _liveMsrmtOnOffText = value;

                NotifyOfPropertyChange(() => LiveMsrmtOnOffText);
            }
        }

        /// <summary>
        /// The pause state lives in the manager; the setter raises the properties whose displayed
        /// state follows it.
        /// </summary>
        public bool IsLiveMsrmtOff
        {
            get
            {
                return _msrmtManager.IsLiveMsrmtOff;
            }
            set
            {
                _msrmtManager.IsLiveMsrmtOff = value;
                NotifyOfPropertyChange(() => IsLiveMsrmtOff);
                NotifyOfPropertyChange(() => LiveMsrmtOnOffText);

                NotifyOfPropertyChange(() => CanOpenTraceInfo);
                NotifyOfPropertyChange(() => CanDeleteTrace);
                NotifyOfPropertyChange(() => IsCaptureEnabled);
            }
        }

        public string SignalName
        {
            get { return _signalName; }
            set
            {
                _signalName = value;
                NotifyOfPropertyChange(() => SignalName);
            }
        }

        /// <summary>
        /// With a discovered source the new level is only requested from the manager, and the
        /// displayed value changes when UpdateSigGenLevel or UpdateSigGenStatus reports it back;
        /// without a source it is stored locally. The setter raises no change notification itself.
        /// </summary>
        public float SignalLevel
        {
            get { return _signalLevel; }
            set
            {
                if (_signalLevel != value)
                {
                    if (IsSmaartDiscovered)
                    {
                        //Notify the FO to Update Gain
                        _msrmtManager.ChangeSignalGeneratorLevel(value);
                    }
                    else { _signalLevel = value; }
                }
            }
        }

        /// <summary>
        /// Like SignalLevel, a discovered source receives a start or stop request and the field is
        /// updated from the reported status later; otherwise the value is stored directly.
        /// </summary>
        public bool IsSigGenOn
        {
            get { return _isSigGenOn; }
            set
            {
                if (value != _isSigGenOn)
                {
                    if (IsSmaartDiscovered)
                    {
                        if (value == true)
                        {
                            StartSignalGen();
                        }
                        else
                        {
                            StopSignalGen();
                        }
                    }
                    else { _isSigGenOn = value; }
                }
            }
        }
        /// <summary>
        /// Smoothing applies only to transfer-function measurements; RefreshGroupsAndChannels
        /// raises this when the measurement type is refreshed.
        /// </summary>
        public bool IsSmoothingVisible
        {
            get { return _msrmtManager.SelectedMeasurementType == SAPI_GROUP_TYPE.XFER_FUNCTION; }
        }

        public ICommand MeasCaptureTraceCommand { get; set; }

        /// <summary>
        /// Adds a channel view-model only when the channel belongs to the manager's currently
        /// active group of its own type and no channel with the same display name is already
        /// listed; channels of any other group type are ignored.
        /// </summary>
        public void Handle(MeasurementChannelAdded message)
        {
            #region Argument and State Checking
            if (message == null || message.MsrmtGroup == null || message.MsrmtChannel == null)
            {
                return;
            }
            #endregion
            //need to notify IsSmaartDiscovered becuase this event is the first event we currently get after
            //we are discovered and are aggregating all the info we need.
            NotifyOfPropertyChange(() => IsSmaartDiscovered);

            var channel = message.MsrmtChannel;
            // Chosen before the channel is added, so the count of existing channels picks the
            // color: with 12 channels listed the index is 12 % 10 = 2, the third color.
            Color chanColor = GetDefaultChannelColor();
            //Only add xfer function results if it corresponds to currently selected row
            if (channel.GroupType == SAPI_GROUP_TYPE.XFER_FUNCTION && _msrmtManager.ActiveXferGroup != null &&
                _msrmtManager.ActiveXferGroup.Name.Equals(channel.GroupName))
            {
                
                // Duplicates are detected by display name only, so a second channel with the same
                // name in the same group is not added.
                if (Channels.Any(d => d.ChannelInfo != null && d.ChannelInfo.Name.Equals(channel.DisplayName)) == false)
                {
                    var listChannelInfo = _listofXerChannelInfos;

                    IMeasurementInfo selectedChannelInfo = null;

                    if (listChannelInfo.Count > 0)
                    {
                        // The snapshot can contain null entries taken from channels without info,
                        // hence the null check; a match needs both name and group name to agree.
                        selectedChannelInfo = _listofXerChannelInfos.FirstOrDefault(x => x != null && x.Name == channel.DisplayName && x.GroupName == channel.GroupName);
                    }

                    Channels.Add(new MeasurementParamViewModel(channel,
                                                                    _commManager,
                                                                    _stateMachine,
                                                                    _msrmtManager,
                                                                    _msrmtSettingsModel, 
                                                                    _windowGovernor,
                                                                    _eqTuningPanelVM, 
                                                                    _findDelayViewModel,
                                                                    _channelInfoViewModel,
                                                                    _events,
                                                                    chanColor,
                                                                    selectedChannelInfo));
                }
            }//Only add spec measurement results if it corresponds to currently selected row
            else if (channel.GroupType == SAPI_GROUP_TYPE.SPEC_ANALYSIS && _msrmtManager.ActiveSpecGroup != null &&
                     _msrmtManager.ActiveSpecGroup.Name.Equals(channel.GroupName))
            {
                // Same filtering as the transfer-function branch, but matched against the active
                // spectrum group and the RTA snapshot.
                if (Channels.Any(d => d.ChannelInfo != null && d.ChannelInfo.Name.Equals(channel.DisplayName)) == false)
                {
                    var listChannelInfo = _listofSpecChannelInfos;

                    IMeasurementInfo selectedChannelInfo = null;

                    if (listChannelInfo.Count > 0)
                    {
                        selectedChannelInfo = _listofSpecChannelInfos.FirstOrDefault(x => x != null && x.Name == channel.DisplayName && x.GroupName == channel.GroupName);
                    }

                    Channels.Add(new MeasurementParamViewModel(channel,
                                                                    _commManager,
                                                                    _stateMachine,
                                                                    _msrmtManager,
                                                                    _msrmtSettingsModel, 
                                                                    _windowGovernor,
                                                                    _eqTuningPanelVM, 
                                                                    _findDelayViewModel,
                                                                    _channelInfoViewModel,
                                                                    _events,
                                                                    chanColor,
                                                                    selectedChannelInfo));
                }
            }
        }

        /// <summary>
        /// Lists each group once, using the collection's equality check, and seeds the smoothing
        /// dictionaries for transfer-function groups not seen before; an existing entry is kept, so
        /// a smoothing chosen earlier wins over the value the re-added group carries.
        /// </summary>
        public void Handle(MeasurementGroupAdded message)
        {
            IMeasurementGroup eventGroup = message != null ? message.MsrmtGroup : null;
            if (message != null && eventGroup != null)
            {
                if (DisplayedGroups.Contains(eventGroup) == false)
                {
                    DisplayedGroups.Add(eventGroup);
                    //If it is an xfer group and we dont have it already in the dictionaries, add it so we retain its specific smoothing settings 
                    if (eventGroup.GroupType == SAPI_GROUP_TYPE.XFER_FUNCTION && !_xferGroupMagSmoothings.ContainsKey(eventGroup.Name))
                    {
                        _xferGroupMagSmoothings.Add(eventGroup.Name, eventGroup.SelectedMagSmooth);
                        _xferGroupPhaseSmoothings.Add(eventGroup.Name, eventGroup.SelectedPhaseSmooth);
                    }
                }
            }
        }

        /// <summary>
        /// Drops remembered smoothings of transfer-function groups absent from the complete list
        /// just received; an empty name list removes every entry.
        /// </summary>
        public void Handle(MeasurementAllGroupsAdded message)
        {
            if (message != null && message.GroupType == SAPI_GROUP_TYPE.XFER_FUNCTION && message.GroupNames != null && message.GroupNames.Count >= 0)
            {
                //Remove any entries in the dictionary for groups that no longer exist
                _xferGroupMagSmoothings.RemoveAll( p => !message.GroupNames.Contains(p.Key));
                _xferGroupPhaseSmoothings.RemoveAll(p => !message.GroupNames.Contains(p.Key));
            }
        }

        /// <summary>
        /// A spectrum change selects the active spectrum group; any other message, including a
        /// spectrum message while no spectrum group is active, falls through to the active
        /// transfer-function group when one exists. The backing field is set directly, so none of
        /// the requests in the SelectedGroup setter are sent again.
        /// </summary>
        public void Handle(MsrmtActiveGroupChanged message)
        {
            if (message == null)
                return;

            if(message.IsSpec && _msrmtManager.ActiveSpecGroup != null)
            {
                _selectedGroup = _msrmtManager.ActiveSpecGroup;
                NotifyOfPropertyChange(() => SelectedGroup);
            }
            else if (_msrmtManager.ActiveXferGroup != null)
            {
                _selectedGroup = _msrmtManager.ActiveXferGroup;
                // Restores the smoothing last chosen for this group name onto the group; a name
                // missing from the dictionaries gets the lookup's default value.
                _selectedGroup.SelectedMagSmooth = _xferGroupMagSmoothings.GetValueOrDefault(_selectedGroup.Name);
                _selectedGroup.SelectedPhaseSmooth = _xferGroupPhaseSmoothings.GetValueOrDefault(_selectedGroup.Name);
                NotifyOfPropertyChange(() => SelectedGroup);
            }
            NotifyOfPropertyChange(() => SelectedSmooth);
        }

        /// <summary>
        /// Clears the group list and selection but leaves Channels untouched; channels are cleared
        /// separately through ClearChannels or a group change.
        /// </summary>
        public void Handle(MsrmtGroupsCleared message)
        {
            if (message != null)
            {
                DisplayedGroups.Clear();
                _selectedGroup = null;
                NotifyOfPropertyChange(() => SelectedGroup);
                NotifyOfPropertyChange(() => SelectedSmooth);
            }
        }

        /// <summary>
        /// Averaging is refreshed only for events about the selected group's type, and then read
        /// from the manager rather than from the message.
        /// </summary>
        public void Handle(MeasurementAveragingChanged message)
        {
            if (SelectedGroup != null && message != null &&
                  SelectedGroup.GroupType.Equals(message.GroupType))
            {
                RefreshSelectedAverage();
            }
        }

        /// <summary>
        /// Disposes every channel view-model before clearing the list and forgets the remembered
        /// selections of both modes, so a later mode entry will not re-select anything.
        /// </summary>
        public void ClearChannels()
        {
            foreach(var item in Channels)
            {
                item.Dispose();
            }
            Channels.Clear();
            _selectedChannelXerMode = null;
            _selectedChannelInSpecMode = null;
            _msrmtCurveManager.SetSelectedChannel(null);
        }

        /// <summary>
        /// Both calls are requests; the results come back later through UpdateSigGenStatus and the
        /// group events.
        /// </summary>
        public void RefreshControlPanel()
        {
            _msrmtManager.RequestSignalGeneratorStatus();
            _msrmtManager.RequestXferFunGroup();
        }

        /// <summary>
        /// Writes the reported values to the backing fields instead of the setters, which would
        /// otherwise send the same state back to the manager as new commands.
        /// </summary>
        public void UpdateSigGenStatus(ISAPICmdGeneratorGetStatus message)
        {
            if (message != null)
            {
                //Update the displayed signal gen stuff
                _signalLevel = message.GainOutput;
                _signalName = message.NoiseNameOutput.ToString();
                _isSigGenOn = message.IsOnOutput;

                NotifyOfPropertyChange(() => SignalLevel);
                NotifyOfPropertyChange(() => SignalName);
                NotifyOfPropertyChange(() => IsSigGenOn);
            }
        }

        /// <summary>
        /// Bypasses the SignalLevel setter for the same reason as UpdateSigGenStatus.
        /// </summary>
        public void UpdateSigGenLevel(float newValue)
        {
            _signalLevel = newValue;
            NotifyOfPropertyChange(() => SignalLevel);
        }

        /// <summary>
        /// The captured-trace list is shown in the two transfer-function modes and hidden in RTA.
        /// </summary>
        public bool IsTraceListVisible
        {
            get { return _stateMachine.IsInMode(PMMeasurementShow.Control_Panel_Lei) || _stateMachine.IsInMode(PMMeasurementShow.Trf_Fun_Graph_and_Control_Panel); }
        }

        /// <summary>
        /// Capture needs a selected transfer-function channel that is playing and already has raw
        /// data to copy.
        /// </summary>
        public bool IsCaptureEnabled
        {
            get
            {
                return SelectedChannel != null && SelectedChannel.IsPlaying && SelectedChannel.RawData != null && SelectedChannel.GroupType == SAPI_GROUP_TYPE.XFER_FUNCTION;
            }
        }

        /// <summary>
        /// Deleting and opening trace info both require a selected trace and are blocked in RTA
        /// mode.
        /// </summary>
        public bool CanDeleteTrace
        {
            get { return SelectedTrace != null && !_stateMachine.IsInMode(PMMeasurementShow.Control_Panel_RTA); }
        }

        /// <summary>
        /// Collection of traces
        /// </summary>
        public ObservableCollection<ITrace> CapTraces
        {
            get { return _capTraces; }
            set { _capTraces = value; }
        }

        /// <summary>
        /// Selected trace in the list
        /// </summary>
        public ITrace SelectedTrace
        {
            get { return _selectedTrace; }
            set
            {
                if (_selectedTrace != value)
                {
                    ITrace prevSelSource = _selectedTrace;
                    ITrace newSelSource = value;

                    if (prevSelSource != null)
                    {
                        prevSelSource.IsSelected = false;
                    }
                    if (newSelSource != null)
                    {
                        newSelSource.IsSelected = true;
                    }

                    _selectedTrace = value;
                    SetRecentSelectionType(RecentSelectionType.Trace);

                    NotifyOfPropertyChange(() => CanOpenTraceInfo);
                    NotifyOfPropertyChange(() => CanDeleteTrace);
                    NotifyOfPropertyChange(() => SelectedTrace);
                    
                    _eqTuningPanelVM.EQGraph.InvalidateEx();
                }
            }
        }

        public bool CanOpenTraceInfo
        {
            get
            {
                return SelectedTrace != null && !_stateMachine.IsInMode(PMMeasurementShow.Control_Panel_RTA);
            }
        }

        /// <summary>
        /// Asks for a name in a dialog prefilled with the channel name, then captures in the
        /// manager and keeps a local Trace copy of the channel's raw data for the graph and list. A
        /// cancelled or closed dialog captures nothing, and a blank name falls back to the channel
        /// name.
        /// </summary>
        public void CaptureTrace()
        {
            if (IsCaptureEnabled && SelectedChannel.ChannelInfo != null)
            {
                _captureTraceViewModel.TraceName = SelectedChannel.ChannelInfo.Name;
                bool? result = _windowGovernor.ShowDialog(_captureTraceViewModel);
                if (!result.HasValue || !result.Value)
                {
                    //Cancelled - Don't do anything
                    return;
                }

                var name = _captureTraceViewModel.TraceName;
                if (string.IsNullOrWhiteSpace(name))
                {
                    name = SelectedChannel.ChannelInfo.Name;
                }
                
                //Save Snapshot in FO
                _msrmtManager.CaptureTrace(SelectedChannel, name);
                // Picked before the new trace is added, so with 35 traces already captured the
                // index is 35 % 34 = 1, the second trace color.
                var color = GetDefaultTraceColor();
                //Also save values here for picture
                var traceData = new Trace(_msrmtManager, _stateMachine, _windowGovernor, _channelInfoViewModel,
                                            _eqTuningPanelVM, _msrmtSettingsModel, name, color);
                traceData.GroupType = SelectedChannel.GroupType;
                traceData.RawData = SelectedChannel.RawData;

                //also populate eqtuning panel so we can show it on the graph.
                _eqTuningPanelVM.EQGraph.SetCaptureTraceData(traceData, _stateMachine.IsInMode(PMMeasurementShow.Trf_Fun_Graph_and_Control_Panel), _msrmtSettingsModel.IsCohBlankingEnabled);

                _capTraces.Add(traceData);
            }
        }
        
        /// <summary>
        /// Adds the given traces to the captured trace list and the saved traces
        /// </summary>
        /// <param name="traces"></param>
        public void PopulateCaptureTraces(List<ITrace> traces)
        {
            foreach (var trace in traces)
            {
                CapTraces.Add(trace);
                _msrmtCurveManager.AddToSavedTrace(trace);

            }
        }

        /// <summary>
        /// Looks the trace up in CapTraces by Timestamp, so it is the listed instance with an equal
        /// timestamp that gets removed; any answer other than No to the confirmation deletes it.
        /// </summary>
        public void DeleteCapture()
        {
            if (SelectedTrace != null)
            {
                ITrace selectedTrace = CapTraces.FirstOrDefault(d => d.Timestamp.Equals(SelectedTrace.Timestamp));

                if (selectedTrace != null)
                {
                    var userAnswer = WPFMessageBox.Show("Performance Manager",
                                          "Are you sure you want to delete this trace register?",
                                          WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
                    if (userAnswer == WPFMessageBoxResult.No)
                        return;

                    CapTraces.Remove(selectedTrace);

                    // Disposed after removal from the list and before it is removed from the curve
                    // manager's saved traces.
                    selectedTrace.Dispose();

                    //Also Remove it from the MsrmtCurveManager
                    _msrmtCurveManager.DeleteSavedTrace(selectedTrace);

                    NotifyOfPropertyChange(() => CanDeleteTrace);
                }
            }
        }

        /// <summary>
        /// Clearing the selection last goes through the SelectedTrace setter, which deselects the
        /// old trace and redraws the graph with no trace selected.
        /// </summary>
        public void ClearAllTraces()
        {
            CapTraces.Clear();
            _msrmtCurveManager.ClearAllTraces();
            SelectedTrace = null;
        }

        /// <summary>
        /// Selection changes already run through SelectedTrace; this handles a click on a trace
        /// that is already selected, making traces the most recent selection again so the graph
        /// switches back to them.
        /// </summary>
        public void TraceList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            object dataContext;
            if (TryGetDataContext(sender, out dataContext) == false)
            {
                return;
            }

            var trace = dataContext as ITrace;

            if (trace == null || trace.IsSelected == false)
                return;

            SetRecentSelectionType(RecentSelectionType.Trace);

            _eqTuningPanelVM.EQGraph.InvalidateEx();
        }

        /// <summary>
        /// Recomputes the captured traces for the mode being entered, reloads groups and channels
        /// when there are none or the measurement type changed, and then tries to restore the
        /// channel selected when this mode was last left.
        /// </summary>
        public void Handle(IModeEnteredMessage message)
        {
            UpdateCapturedTraceData();

            //Get group information if not already populated
            //or if the measurement changed
            if (Channels.Count <= 0 ||
                _msrmtManager.SelectedMeasurementType != _previousMeasurmentType)
            {
                RefreshGroupsAndChannels(_msrmtManager.SelectedMeasurementType);
            }
            // If the channels are not listed yet this finds nothing, and MsrmtChannelsPopulated
            // tries again once they arrive.
            RetainChannelSelectionIfPresent();

            if (message.CallingMode.Equals(PMMeasurementShow.Control_Panel_RTA))
            {
                this.UpdateRTABarSeperatorVisiblity();
            }

            NotifyOfPropertyChange(() => IsTraceListVisible);
            
            NotifyOfPropertyChange(() => CanOpenTraceInfo);
            NotifyOfPropertyChange(() => CanDeleteTrace);
            NotifyOfPropertyChange(() => IsSmaartDiscovered);
            
            NotifyOfPropertyChange(() => SelectedSmooth);
        }

        /// <summary>
        /// Saves the selected channel name and a snapshot of all channel infos for the mode being
        /// left, then clears the selection; leaving the measurement workflow itself forgets both
        /// remembered names.
        /// </summary>
        public void Handle(IModeLeavingMessage message)
        {
            if (message.CallingMode.Equals(PMMeasurementShow.Trf_Fun_Graph_and_Control_Panel) ||
                message.CallingMode.Equals(PMMeasurementShow.Control_Panel_Lei))
            {
                // A selected channel without info is remembered as no selection.
                if (SelectedChannel == null || SelectedChannel.ChannelInfo == null)
                {
                    _selectedChannelXerMode = null;
                }
                else
                {
                    _selectedChannelXerMode = SelectedChannel.ChannelInfo.Name;
                }

                _listofXerChannelInfos.Clear();

                // The snapshot may hold null entries for channels without info; the lookups in the
                // MeasurementChannelAdded handler skip them.
                var tempList = Channels.Select(x => x.ChannelInfo).ToList();

                foreach(var item in tempList)
                {
                    _listofXerChannelInfos.Add(item);
                }

            }
            else if (message.CallingMode.Equals(PMMeasurementShow.Control_Panel_RTA))
            {
                if (SelectedChannel == null || SelectedChannel.ChannelInfo == null)
                {
                    _selectedChannelInSpecMode = null;
                }
                else
                {
                    _selectedChannelInSpecMode = SelectedChannel.ChannelInfo.Name;
                }

                _listofSpecChannelInfos.Clear();

                var tempList = Channels.Select(x => x.ChannelInfo).ToList();

                foreach (var item in tempList)
                {
                    _listofSpecChannelInfos.Add(item);
                }
            }
            else if (message.CallingMode.Equals(PMMainWorkflow.Measurement))
            {
                _selectedChannelXerMode = null;
                _selectedChannelInSpecMode = null;
            }

            // Cleared after the name was saved above; in the other order the remembered name would
            // always be null.
            if (SelectedChannel != null)
            {
                SelectedChannel.IsSelected = false;

                SelectedChannel = null;
            }
        }

        /// <summary>
        /// Second chance to restore the remembered selection, for when mode entry happened before
        /// the channels existed.
        /// </summary>
        public void Handle(MsrmtChannelsPopulated message)
        {
            if (message != null)
            {
                RetainChannelSelectionIfPresent();
            }
        }

        /// <summary>
        /// Running state changes can make capture possible or impossible, so the button state is
        /// re-evaluated.
        /// </summary>
        public void Handle(MsrmtRunningStatusChangedEvent message)
        {
            NotifyOfPropertyChange(() => IsCaptureEnabled);
        }

        /// <summary>
        /// On leaving measurement mode the captured traces are copied into the settings model
        /// before ClearAllTraces empties the list; then channels, traces, buttons, channel-info
        /// snapshots and remembered smoothings are all reset.
        /// </summary>
        public void Handle(ResetMsrmtControlPanel message)
        {
            if (message != null)
            {
                if (message.IsExitingMsrmtMode)
                {
                    _msrmtSettingsModel.StoredTraces = _capTraces.ToList();
                }

                ClearChannels();
                ClearAllTraces();
                ResetButtons();

                _listofXerChannelInfos.Clear();
                _listofSpecChannelInfos.Clear();

                _xferGroupMagSmoothings.Clear();
                _xferGroupPhaseSmoothings.Clear();
            }
        }

        /// <summary>
        /// Coherence settings affect how captured traces are drawn, so every trace is recomputed
        /// and handed to the graph again.
        /// </summary>
        public void Handle(MsrmtCohSettingsChanged message)
        {
            if (message == null)
                return;

            UpdateCapturedTraceData();
        }

        /// <summary>
        /// A graph update may bring raw data to the selected channel, which IsCaptureEnabled
        /// depends on.
        /// </summary>
        public void Handle(UpdateMsrmtDisplayGraph message)
        {
            NotifyOfPropertyChange(() => IsCaptureEnabled);
        }
        /// <summary>
        /// Unlike the reset handler this also empties the traces stored in the settings model, so
        /// none survive the cleared file.
        /// </summary>
        public void Handle(FileClearEvent message)
        {
            _msrmtSettingsModel.StoredTraces.Clear();
            ClearAllTraces();
            ResetButtons();
        }

        /// <summary>
        /// Same guard as the view's enable state, so a keyboard or code path cannot open the dialog
        /// with no trace or in RTA mode.
        /// </summary>
        public void OpenTraceInfoDialog()
        {
            if (!CanOpenTraceInfo)
                return;

            SelectedTrace.OpenInfoDialog();
        }

        /// <summary>
        /// Counterpart of TraceList_PreviewMouseLeftButtonDown: re-clicking the selected channel
        /// makes measurements the most recent selection again.
        /// </summary>
        public void ChannelList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            object dataContext;
            if (TryGetDataContext(sender, out dataContext) == false)
            {
                return;
            }

            var measurement = dataContext as IMeasurementParamViewModel;
            
            if(measurement == null || measurement.IsSelected == false)
                return;

            SetRecentSelectionType(RecentSelectionType.Measurement);

            _eqTuningPanelVM.EQGraph.InvalidateEx();
        }

        /// <summary>
        /// Uses the setters, so with a discovered source the manager receives a resume, a generator
        /// stop if it was on, and a zero level; the explicit notifications follow because the
        /// generator and level setters raise none.
        /// </summary>
        public void ResetButtons()
        {
            IsLiveMsrmtOff = false;
            IsSigGenOn = false;
            SignalLevel = 0;
            SignalName = "Noise";

            NotifyOfPropertyChange(() => IsLiveMsrmtOff);
            NotifyOfPropertyChange(() => IsSigGenOn);
            NotifyOfPropertyChange(() => SignalLevel);
            NotifyOfPropertyChange(() => SignalName);
            // We only need to update IsSmaartDiscovered if we are close to running
            // to be refreshed to the proper status.  Don't need it otherwise.
            NotifyOfPropertyChange(() => IsSmaartDiscovered);
        }

        /// <summary>
        /// With a discovered source the setter only sends the start or stop request, so the
        /// displayed state stays the same until the manager reports the new status.
        /// </summary>
        public void TurnSignalGenOnKeyDown()
        {
            if (IsSmaartDiscovered)
            {
                IsSigGenOn = !IsSigGenOn;
                NotifyOfPropertyChange(() => IsSigGenOn);
            }
        }

        /// <summary>
        /// Find-delay runs only with a discovered source, a selected channel, live measurement
        /// running and a mode other than RTA.
        /// </summary>
        public void FindDelayOnKeyDown()
        {
            if (IsSmaartDiscovered && SelectedChannel != null && IsLiveMsrmtOff == false && _stateMachine.IsInMode(PMMeasurementShow.Control_Panel_RTA) == false)
            {
                SelectedChannel.FindDelay();
            }
        }

        /// <summary>
        /// The published event is also received by this class, whose handler redraws the captured
        /// traces with the new coherence setting.
        /// </summary>
        public void SwitchCohDisplayOnKeyDown()
        {
            _msrmtSettingsModel.IsCohEnabled = !_msrmtSettingsModel.IsCohEnabled;

            _events.Publish(new MsrmtCohSettingsChanged(), null);
        }

        /// <summary>
        /// Toggles pause in the manager through the IsLiveMsrmtOff setter, which also updates the
        /// Resume/Pause text.
        /// </summary>
        public void SwitchMsrmtStatusOnKeyDown()
        {
            if (IsSmaartDiscovered)
            {
                IsLiveMsrmtOff = !IsLiveMsrmtOff;
                NotifyOfPropertyChange(() => IsLiveMsrmtOff);
            }
        }
        #region Class Functions
        /// <summary>
        /// Recomputes each trace's data for the current mode and pushes it to the EQ graph with the
        /// mode and coherence-blanking flags.
        /// </summary>
        private void UpdateCapturedTraceData()
        {
            foreach (ITrace trace in CapTraces)
            {
                trace.SetDataCollection();
                _eqTuningPanelVM.EQGraph.SetCaptureTraceData(trace, _stateMachine.IsInMode(PMMeasurementShow.Trf_Fun_Graph_and_Control_Panel), _msrmtSettingsModel.IsCohBlankingEnabled);
            }
        }

        /// <summary>
        /// Does nothing while a channel is selected. Otherwise it takes the name remembered for the
        /// current mode and selects the listed channel whose info has that name; for example
        /// leaving RTA with a channel named "Mic 1" selected and returning to RTA re-selects "Mic
        /// 1" if it is listed again.
        /// </summary>
        private void RetainChannelSelectionIfPresent()
        {
            if (SelectedChannel != null)
                return;

            string channelName = string.Empty;
            if (_stateMachine.IsInMode(PMMeasurementShow.Control_Panel_RTA))
            {
                channelName = _selectedChannelInSpecMode;
            }
            else if (_stateMachine.IsInMode(PMMeasurementShow.Trf_Fun_Graph_and_Control_Panel) || 
                        _stateMachine.IsInMode(PMMeasurementShow.Control_Panel_Lei))
            {
                channelName = _selectedChannelXerMode;
            }

            if (!string.IsNullOrWhiteSpace(channelName))
            {
                //First try to find existing channel with the same name
                var channel = Channels.FirstOrDefault(d => d.ChannelInfo != null && d.ChannelInfo.Name.Equals(channelName));

                if (channel != null)
                {
                    channel.IsSelected = true;
                    // Going through the setter rather than the field also updates the curve
                    // manager and the graph.
                    SelectedChannel = channel;
                }
            }
        }

        /// <summary>
        /// Records the type first so the next mode entry compares against it, empties the manager's
        /// and the local group and channel lists, and requests everything again; the data returns
        /// through the group and channel events.
        /// </summary>
        private void RefreshGroupsAndChannels(SAPI_GROUP_TYPE measType)
        {
            _previousMeasurmentType = measType;

            //Reset group info
            _msrmtManager.ClealAllGroups();
            Channels.Clear();
            DisplayedGroups.Clear();

            //Request the group info
            _msrmtManager.RequestMeasurementGroups();
            _msrmtManager.RequestActiveGroup(measType);

            NotifyOfPropertyChange(() => IsSmoothingVisible);
            NotifyOfPropertyChange(() => Channels);
            NotifyOfPropertyChange(() => DisplayedGroups);
            NotifyOfPropertyChange(() => SelectedGroup);
        }

        /// <summary>
        /// Sets the most recently selected -- used primarily to show 
        /// measurement mode.
        /// </summary>
        /// <param name="type"></param>
        private void SetRecentSelectionType(RecentSelectionType type)
        {
            if (SelectedChannel != null && !SelectedChannel.IsHideGraph)
            {
                SelectedChannel.RecentSelectionType = type;
            }
            if (SelectedTrace != null && !SelectedTrace.IsHideGraph)
            {
                SelectedTrace.RecentSelectionType = type;
            }
        }

        private void StartSignalGen()
        {
            _msrmtManager.StartSignalGenerator();
        }

        private void StopSignalGen()
        {
            _msrmtManager.StopSignalGenerator();
        }

        /// <summary>
        /// Writes the field directly so the value just read from the manager is not sent back by
        /// the SelectedAverage setter.
        /// </summary>
        private void RefreshSelectedAverage()
        {
            _selectedAverage = _msrmtManager.Averaging;
            NotifyOfPropertyChange(() => SelectedAverage);
        }

        /// <summary>
        /// Returns true only when the sender is a FrameworkElement with a non-null DataContext; the
        /// list click handlers stop on false.
        /// </summary>
        private bool TryGetDataContext(object sender, out object dataContext)
        {
            dataContext = null;

            if(sender == null)
            {
                return false;
            }

            var sendingElement = sender as FrameworkElement;

            if(sendingElement == null)
            {
                return false;
            }

            dataContext = sendingElement.DataContext;
            return dataContext != null;
        }

        /// <summary>
        /// The list order is the order the choices appear in the view.
        /// </summary>
        private void CreateAndPopulateSmoothingOptions()
        {
            _smoothingOptions = new List<SAPI_SMOOTH> { SAPI_SMOOTH.NONE, SAPI_SMOOTH.ONE_TWELFTH, SAPI_SMOOTH.ONE_SIXTH,
                                                        SAPI_SMOOTH.ONE_THIRD, SAPI_SMOOTH.ONE_BY_ONE, SAPI_SMOOTH.TWO_BY_ONE,
                                                        SAPI_SMOOTH.FIVE_BY_ONE };
        }

        private void CreateAndPopulateAveragingOptions()
        {
            _averagingOptions = new List<SAPI_AVERAGE> { SAPI_AVERAGE.NONE, SAPI_AVERAGE.FIVE, SAPI_AVERAGE.TEN,
                                                        SAPI_AVERAGE.TWENTY, SAPI_AVERAGE.FIFTY, SAPI_AVERAGE.HUNDRED,
                                                        SAPI_AVERAGE.FIVE_HUNDRED, SAPI_AVERAGE.PEAK_5, SAPI_AVERAGE.PEAK_10,
                                                        SAPI_AVERAGE.PEAK_20, SAPI_AVERAGE.PEAK_50, SAPI_AVERAGE.PEAK_100,
                                                        SAPI_AVERAGE.PEAK_500, SAPI_AVERAGE.ROLL_5, SAPI_AVERAGE.ROLL_10,
                                                        SAPI_AVERAGE.INFINITE, SAPI_AVERAGE.HUNDRED_24, SAPI_AVERAGE.FIVE_HUNDRED_24
                                                    };
        }

        /// <summary>
        /// ColorConverter returns an object, so the result is cast to Color.
        /// </summary>
        private Color GetDefaultTraceColor()
        {
            int index = _capTraces.Count % TRACE_COLORS.Count();
            Color col = (Color)ColorConverter.ConvertFromString(TRACE_COLORS[index]);
            return col;
        }

        private Color GetDefaultChannelColor()
        {
            int index = Channels.Count % CHANNEL_COLORS.Count();
            Color col = (Color)ColorConverter.ConvertFromString(CHANNEL_COLORS[index]);
            return col;
        }

        private void CreateAndPopulateBandingOptions()
        {
            _bandingOptions = new List<SAPI_BAND> { SAPI_BAND.THIRD, SAPI_BAND.HALF,
                                                    SAPI_BAND.FULL, SAPI_BAND.THIRD_LIBRARY,
                                                    SAPI_BAND.WELLNESS_LIBRARY };
        }

        /// <summary>
        /// Separators are hidden for the two library bands and shown for every other band.
        /// </summary>
        private void UpdateRTABarSeperatorVisiblity()
        {
            bool isVisible = _msrmtManager.SpecBand != SAPI_BAND.WELLNESS_LIBRARY && _msrmtManager.SpecBand != SAPI_BAND.CUSTOM_LIBRARY;
            _msrmtCurveManager.SetRTABarSeperatorVisibility(isVisible);
        }
        #endregion
    }
}
