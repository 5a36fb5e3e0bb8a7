/*
 * Presents a BLU device node to the property grid, context menu and wire-surface screens. Most
 * settings are pass-throughs to the node model, while the sample-rate and pulldown properties
 * translate between model enums and display choices. At construction it walks the audio and logic
 * virtual devices and creates control panels for their wirable objects. It keeps listening so
 * objects added later get the same treatment, and Dispose removes those listeners. Card setup and
 * surface opening run with Caretaker.Instance.IsAutoCompositing set to true, and a finally block
 * always resets it.
 */
namespace Venue.ViewModels {
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;

    using Caliburn.Micro;

    using Foundation;
    using Foundation.Attributes;
    using Foundation.Events;
    using Foundation.Extensions;
    using Foundation.Interfaces;
    using Foundation.Interfaces.Application;
    using Foundation.Interfaces.Factories;
    using Foundation.Interfaces.Venue;

    using Utilities;
    using Utilities.ViewModels;
    #endregion

    [UseView("DeviceView", false)]
    public class SoundwebDeviceViewModel
        : RALRAREXDeviceWithLaunchablePanelViewModel, ISoundwebDeviceViewModel {
        #region Fields

        /// <summary>
        /// Display strings for the pulldown choices; SampleRatePulldownWrapper compares incoming
        /// values against NONE, so the list items and this constant must stay identical.
        /// </summary>
        private const string NONE = "None";
        /// <summary>
        /// Label offered when the sample rate is SR_48.
        /// </summary>
        private const string FQ_47_952 = "47.952 kHz";
        /// <summary>
        /// Label offered for any sample rate other than SR_48.
        /// </summary>
        private const string FQ_95_904 = "95.904 kHz";
        /// <summary>
        /// Checked for null in the constructor, so it is never null after construction.
        /// </summary>
        protected readonly IIOCardDialogFactory _cardFactory;
        protected readonly IWpfDeviceScreenManager _wpfDeviceScreenManager;
        /// <summary>
        /// Set by AddProcessingObjects; it is null when the node has no audio virtual device of
        /// this type, and Dispose unsubscribes from it.
        /// </summary>
        private IAudioVirtualDevice _audioVirtualDevice;
        /// <summary>
        /// Set by AddLogicObjects; it is null when the cast fails, and Dispose unsubscribes from
        /// it.
        /// </summary>
        private ILogicVirtualDevice _logicVirtualDevice;
        private IVenueModel _venue;
        /// <summary>
        /// One-shot flag: set just before an internal SampleRate assignment to skip the change
        /// dialog; the setter clears it on every call.
        /// </summary>
        private bool _supressWarning;
        #endregion Fields

        #region Constructor

        #region Constructor Summary
        // Create Processing and Logic Objects
        // Get Sample Rate From Device
        #endregion Constructor Summary
        public SoundwebDeviceViewModel(IVenueDevice model, ISurface parent, IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory, IEventAggregator events, IControlPanelFactory controlPanelFactory, IRouteAudioDeviceHelper routeAudioDeviceHelper, ProductInfoCollection prodInfo, INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine, INodeEvents ncmEvents, IIOCardDialogFactory cardFactory, IFTPClientFactory ftpClientFactory, IWpfDeviceScreenManager wpfDeviceScreenManager, INetworkSynchronizationVmFactory synchronizationVmFactory, IGrimReaper grimReaper, IVenueModel venue, IDeviceStateMediator deviceStateMediator) : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory, routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents, ftpClientFactory, grimReaper, synchronizationVmFactory, deviceStateMediator) {
            // Only these two dependencies are checked here; the rest go to the base constructor.
            if (cardFactory == null || wpfDeviceScreenManager == null) {
                throw new ArgumentException("SoundwebDeviceViewModel constructor");
            }

            // Created before the node check, so the pulldown property exists even without a node;
            // choices come from GetSampleRatePullDownList and the current value from
            // SampleRatePulldownWrapper.
            SampleRatePullDownList = new SelectableProperty(this, () => GetSampleRatePullDownList(), () => SampleRatePulldownWrapper);
            _cardFactory = cardFactory;
            _venue = venue;
            // Must be assigned before the sample-rate read below, because the SampleRate setter
            // calls FindOrCreateScreen on it.
            _wpfDeviceScreenManager = wpfDeviceScreenManager;
            // Without a node no panels are built, no handlers are attached and the sample rate
            // keeps the model's value.
            if (_ralrarexNode != null) {
                AddProcessingObjects();
                AddLogicObjects();
                IDetectedNode detectedNode;
                ITCPNetInfo tcpNetInfo;
                //get the latest sample rate from the device. If the node is not found, it is okay, the value off the service wont' be updated, leave as is.
                _ralrarexNode.GetOnlineNode(out detectedNode, out tcpNetInfo);
                if (detectedNode != null) {
                    // Reads the device's current sample rate into sampleRate through the out
                    // parameter.
                    BLUFirmwareHelper.GetCM1Version(detectedNode, out SampleRate sampleRate);
                    _supressWarning = true;//supress the warning displayed when sample rate changes because we are just simply updating the sample rate.
                    // Goes through the SampleRate setter; if the value differs and is not NONE, it
                    // updates the model and records the pulldown reset, but shows no dialog.
                    SampleRate = sampleRate;
                }
            }
        }
        #endregion Constructor

        #region INavigatable Members
        /// <summary>
        /// Adds "Card Setup" only for IO-configurable nodes; the command stays disabled whenever
        /// CanShowCardSetup is false.
        /// </summary>
        protected override void SetupContextMenu() {
            base.SetupContextMenu();
            MenuItemViewModel item = new MenuItemViewModel("Card Setup");
            item.Command = new RelayCommand(o => { ShowCardSetup(); }, o => CanShowCardSetup);
            if (_ralrarexNode != null && _ralrarexNode.IsIOConfigurable) {
                _contextMenuItems.Add(item);
            }
        }
        #endregion

        #region Properties

        [DisallowsMultiSelectionEditingAttribute]
        public override string Name {
            get {
                return base.Name;
            }
            set {
                // Duplicates among other devices are checked first and the node's own validation
                // second; either failure builds a dialog and leaves the name unchanged.
                if (IsNameAlreadyExist(value)) {
                    new Dialog<Answer>(DialogType.ERROR, TeltaNexStrings.APP_NAME, string.Format("A device with name '{0}' already exists, please choose a different name.", value), Answer.OK);
                } else {
                    var status = _ralrarexNode.ValidateName(value);
                    if (status.HasError) {
                        new Dialog<Answer>(DialogType.Info, "Device Name", status.ErrorMessage, Answer.OK);
                    } else {
                        // The only path that changes the name.
                        base.Name = value;
                    }
                }
            }
        }

        [Browsable(false)]
        public bool CanShowCardSetup {
            get {
                // False when offline, when device access is disabled, or when other devices are
                // selected too.
                return !_stateMachine.IsInMode(MainWorkflow.OFFLINE) && IsDeviceAccessEnabled && IsOnlyThisDeviceSelected;
            }
        }
        public void ShowCardSetup() {
            // Opens the card dialog seeded with the node's current IO cards.
            IDeviceIOCardSettings devSet = _cardFactory.ShowDialog(true, _ralrarexNode.IOCards, _ralrarexNode);
            // A cancelled or failed dialog does nothing, not even the launch step.
            if (devSet.Successful) {
                // Identical settings skip reconfiguration but still reach the LaunchDevice step.
                if (!_ralrarexNode.SettingsAreTheSame(devSet)) {
                    // If the user declines, returning here also skips the LaunchDevice step.
                    if (!_ralrarexNode.HasNoSVsInPresetsOrUserWantsToContinueWithCardSetupChangeAnyway()) {
                        return;
                    }
                    try {
                        Caretaker.Instance.IsAutoCompositing = true;
                        // A matched device first gets an UndoUnmatchDevice through
                        // Caretaker.Instance.ExecuteAdd, before its configuration changes.
                        if (_ralrarexNode.IsMatched) {
                            Caretaker.Instance.ExecuteAdd(new UndoUnmatchDevice(_ralrarexNode, _venue));
                        }
                        // The audio screen is found or created so objects added by the new
                        // configuration can be placed on it; the as-cast yields null for other
                        // screen types.
                        IAudioSurfaceViewModel audioSurface = _wpfDeviceScreenManager.FindOrCreateScreen(new WireSurfaceScreenKey(_ralrarexNode.Key, WireSurfaceType.AUDIO)) as IAudioSurfaceViewModel;
                        // ChangeConfiguration returns the objects it added; only these are passed
                        // to the surface.
                        var lstOfAddedObj = _ralrarexNode.ChangeConfiguration(devSet.CardConfiguration);
                        if (audioSurface != null) {
                            foreach (var obj in lstOfAddedObj) {
                                audioSurface.CreateAndAdd(obj, false);
                            }
                        }
                    } finally {
                        // Runs even if ChangeConfiguration throws, so the flag never stays set.
                        Caretaker.Instance.IsAutoCompositing = false;
                    }
                }

                // Opens the audio surface whether or not the configuration changed.
                if (devSet.LaunchDevice) {
                    try {
                        Caretaker.Instance.IsAutoCompositing = true;
                        _wpfDeviceScreenManager.FindOrCreateAndThenShowScreen(new WireSurfaceScreenKey(_ralrarexNode.Key, WireSurfaceType.AUDIO));
                    } finally {
                        Caretaker.Instance.IsAutoCompositing = false;
                    }
                }
            }
        }

        /// <summary>
        /// Let derived classes decide which surface they want to open.
        /// </summary>
        public override void ShowDeviceView() {
            // Suspends unmatched, wire-group, property-grid, selection and validation work while
            // the surface opens; nodes that cannot host audio get the logic surface instead.
            using (new BatchProcessingSuspendAction(SuspendAction.SuspendActionType.UNMATCHED | SuspendAction.SuspendActionType.WIRE_GROUP | SuspendAction.SuspendActionType.PROPERTY_GRID | SuspendAction.SuspendActionType.SELECTION | SuspendAction.SuspendActionType.VALIDATION)) {
                if (_ralrarexNode.CanCreateAudioSurface) {
                    OpenWireSurface(WireSurfaceType.AUDIO);
                }else {
                    OpenWireSurface(WireSurfaceType.LOGIC);
                }
            }
        }

        public void OpenWireSurface(WireSurfaceType surfaceType) {
            // Measures, in milliseconds, how long the whole open takes.
            using (var sw = new DebugOutputStopwatch("Opening Wire Surface", TimingIn.Milliseconds)) {
                // Does nothing when panels cannot be opened.
                if (CanOpenPanels) {
                    try {
                        Caretaker.Instance.IsAutoCompositing = true;
                        IWireSurfaceViewModel wireSurface = null;
                        using (new SuspendAction(SuspendAction.SuspendActionType.UNMATCHED | SuspendAction.SuspendActionType.WIRE_GROUP | SuspendAction.SuspendActionType.PROPERTY_GRID)) {
                            using (new MeterRefreshSuspendAction(_events)) {
                                using (new VERefreshSuspendAction(true)) {
                                    // Holding Ctrl while opening adds a further suspension that
                                    // also covers selection and routing; the screen call itself is
                                    // the same in both branches.
                                    if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control) {
                                        using (new SuspendAction(SuspendAction.SuspendActionType.UNMATCHED | SuspendAction.SuspendActionType.WIRE_GROUP | SuspendAction.SuspendActionType.SELECTION | SuspendAction.SuspendActionType.ROUTING)) {
                                            wireSurface = _wpfDeviceScreenManager.FindOrCreateAndThenShowScreen(new WireSurfaceScreenKey(_model.Key, surfaceType)) as IWireSurfaceViewModel;
                                        }
                                    } else {
                                        wireSurface = _wpfDeviceScreenManager.FindOrCreateAndThenShowScreen(new WireSurfaceScreenKey(_model.Key, surfaceType)) as IWireSurfaceViewModel;
                                    }
                                }
                            }
                        }
                        IAudioSurfaceViewModel audioSurface = wireSurface as IAudioSurfaceViewModel;
                        // An audio surface flagged for recompile gets ConfigHasChanged once, and
                        // the flag is then cleared so the next open skips it.
                        if (audioSurface != null && audioSurface.NeedsRecompile) {
                            audioSurface.ConfigHasChanged();
                            audioSurface.NeedsRecompile = false;
                        }

                        // A null result means the screen manager returned something that is not a
                        // wire surface; that case is logged as a failure.
                        if (wireSurface != null) {
                            wireSurface.UpdateResourceMeter();
                        } else {
                            TelnetLog.Fail("Expected an wire surface to be returned from wpf device screen manager.");
                        }
                    } finally {
                        Caretaker.Instance.IsAutoCompositing = false;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the handlers attached in AddWirableObjects before the base class disposes.
        /// </summary>
        public override void Dispose() {
            if (_audioVirtualDevice != null) {
                _audioVirtualDevice.WirableObjectsAdded -= OnWirableObjectsAdded;
            }

            if (_logicVirtualDevice != null) {
                _logicVirtualDevice.WirableObjectsAdded -= OnWirableObjectsAdded;
            }

            base.Dispose();
        }

        #region Helper Functions

        private bool IsNameAlreadyExist(string deviceName) {
            // Excludes this device's own model by reference and compares names with exact,
            // case-sensitive equality. Example: renaming "Lobby" to "Lobby" passes, but renaming
            // it to "Stage" fails when another device is already named "Stage".
            return _nodeAggregator.Root.AllVenueDevices.OfType<ISoundwebLondonNode>().Where(x => (object)x != base.Model).Any(n => n.Name == deviceName);
        }
        #endregion Helper Funcntions

        #region Pass Through Properties
        protected ISoundwebLondonNode SoundwebModel {
            get {
                // Returns null when Node is not an ISoundwebLondonNode; the pass-through
                // properties below dereference it directly, so they need a node of that type.
                ISoundwebLondonNode soundwebLondonNode = Node as ISoundwebLondonNode;
                if (soundwebLondonNode != null) {
                    return soundwebLondonNode;
                } else {
                    return null;
                }
            }
        }

        #region RALRAREX Properties
        /// <summary>
        /// The two channel mode of the device.
        /// </summary>
        [Browsable(false)]
        [Category("\t\tRALRAREX Properties")]
        [DisplayName("Two Channel Mode")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        public OnOff TwoChannelMode {
            // Like the properties that follow, this reads and writes the node model directly; any
            // validation happens in the model.
            get { return SoundwebModel.TwoChannelMode; }
            set { SoundwebModel.TwoChannelMode = value; }
        }
        #endregion RALRAREX Properties

        #region Serial Port Properties
        /// <summary>
        /// The baud rate of the serial connection.
        /// </summary>
        [Category("\t\tSerial Port")]
        [DisplayName("Baud Rate")]
        [Description("The baud rate of the serial port")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        public BaudRate BaudRate {
            get { return SoundwebModel.BaudRate; }
            set { SoundwebModel.BaudRate = value; }
        }

        /// <summary>
        /// The number of Dynamic Meters used in this device.
        /// </summary>
        [SituationalVisibility("CanCreateAudioSurface")]
        [Category("\t\tDynamic Meters")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [DisplayName("Dynamic Meters")]
        [Description("The number of Dynamic Meters to use in this device. Hover the cursor over a wire in the design while online and a Dynamic Meter displays the signal level.")]
        public int DynamicMeterCount {
            // Shown only for nodes that can host an audio surface; this view model does no range
            // check.
            get { return SoundwebModel.DynamicMeterCount; }
            set { SoundwebModel.DynamicMeterCount = value; }
        }

        /// <summary>
        /// The Serial Data Bits selection.
        /// </summary>
        [Category("\t\tSerial Port")]
        [DisplayName("Data Bits")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Description("The number of bits for data")]
        public DataBits DataBits {
            get { return SoundwebModel.DataBits; }
            set { SoundwebModel.DataBits = value; }
        }

        /// <summary>
        /// The Serial Stop Bits selection.
        /// </summary>
        [Category("\t\tSerial Port")]
        [DisplayName("Stop Bits")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Description("The number of stop bits")]
        public StopBits StopBits {
            get { return SoundwebModel.StopBits; }
            set { SoundwebModel.StopBits = value; }
        }

        /// <summary>
        /// The Serial Parity selection.
        /// </summary>
        [Category("\t\tSerial Port")]
        [DisplayName("Parity")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Description("The parity")]
        public Parity Parity {
            get { return SoundwebModel.Parity; }
            set { SoundwebModel.Parity = value; }
        }

        /// <summary>
        /// Set To Yes To Inform The London Device That It Should Expect Acknowldegement Of
        /// Incoming Messages.
        /// </summary>
        [Category("\t\tSerial Port")]
        [DisplayName("Acknowledge (ACK)")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Description("Set to 'Yes' to inform the London device that it should expect acknowldegment of the messages being sent.")]
        public YesOrNo ACK {
            get { return SoundwebModel.ACK; }
            set { SoundwebModel.ACK = value; }
        }

        /// <summary>
        /// Yes / No. When Yes The London Device Will Subscribe To Only Objects Affecting Audio.
        /// </summary>
        [Category("\t\tOptimizations")]
        [DisplayName("Logic Subscription")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Description("If enabled, only logic sources and ends will be subscribed to. Only enable if you are having performance issues with logic.")]
        public YesOrNo OptimizedSubstriptions {
            get { return SoundwebModel.OptimizedSubscriptions; }
            set { SoundwebModel.OptimizedSubscriptions = value; }
        }

        /// <summary>
        /// If Yes, Only Write Subscribed Values To The Logic Change Block.
        /// </summary>
        [Category("\t\tOptimizations")]
        [DisplayName("Logic Change Block")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Description("If enabled, only logic sources and ends will be written to the change block. Only enable if you are having performance issues with logic.")]
        public YesOrNo OptimizedChangeBlock {
            get { return SoundwebModel.OptimizedChangeBlock; }
            set { SoundwebModel.OptimizedChangeBlock = value; }
        }

        [Browsable(false)]
        public bool HasControlPorts {
            // Drives the visibility of the two control-port properties below.
            get { return SoundwebModel.HasControlPorts; }
        }

        [Category("\t\tControl Ports")]
        [DisplayName("Control Port Subscribe")]
        [SituationalVisibility("HasControlPorts")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Description("Force control ports to subscribe to controlled parameters.")]
        public YesOrNo SubscribeControlPorts {
            get { return SoundwebModel.SubscribeControlPorts; }
            set { SoundwebModel.SubscribeControlPorts = value; }
        }

        [Category("\t\tControl Ports")]
        [DisplayName("Recall Presets on Startup")]
        [SituationalVisibility("HasControlPorts")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Description("When enabled, any presets assigned to control ports will be recalled when the device is powered on.")]
        public YesOrNo RecallControlPorts {
            get { return SoundwebModel.RecallControlPorts; }
            set { SoundwebModel.RecallControlPorts = value; }
        }
        #endregion Serial Port Properties
        #region Sample Rate & Wire Rate Properties

        [Browsable(false)]
        public bool CanCreateAudioSurface {
            get {
                // With no node, both this property and CantCreateAudioSurface return false, so
                // they are not exact opposites.
                if (_ralrarexNode == null) return false;
                return _ralrarexNode.CanCreateAudioSurface;
            }
        }

        [Browsable(false)]
        public bool CantCreateAudioSurface {
            get {
                if (_ralrarexNode == null) return false;
                return !_ralrarexNode.CanCreateAudioSurface;
            }
        }

        /// <summary>
        /// Gets or sets the SampleRate
        /// </summary>
        [SituationalVisibility("CanCreateAudioSurface")]
        [Category("\t\tClock")]
        [Browsable(false)]
        [DisplayName("Sample Rate")]
        [Description("The Sample Rate")]
        public virtual SampleRate SampleRate {
            get {
                return SoundwebModel.SampleRate;
            }
            set {
                // Assigning the current value or NONE changes nothing, though the suppression flag
                // is still cleared.
                if (SoundwebModel.SampleRate != value) {
                    if (value != SampleRate.NONE) {
                        //this will update the sample rate of the screen if it has
                        //already been created.
                        _wpfDeviceScreenManager.FindOrCreateScreen(new WireSurfaceScreenKey(_ralrarexNode.Key, WireSurfaceType.AUDIO));
                        if (!_supressWarning) {
                            // Shown for user-driven changes; the constructor's device read
                            // suppresses it.
                            new Dialog<Answer>(DialogType.ERROR, "BLU Link", "Sample rate has changed, device configuration will be updated", Answer.OK);
                        }

                        SoundwebModel.SampleRate = value;
                        var propertyDescriptor = General.GetPropertyDescriptor(this, "SampleRatePulldown");
                        // Hands Caretaker.Instance.AddExecute an UndoPropertyChange that takes
                        // SampleRatePulldown from its current value to NONE. The pulldown labels
                        // depend on the rate, so the old pulldown choice no longer fits.
                        Caretaker.Instance.AddExecute(new UndoPropertyChange(this, propertyDescriptor, SampleRatePulldown, SampleRatePulldown.NONE, "SampleRatePulldown"));
                    }
                }
                // Cleared on every assignment, so suppression covers exactly one set.
                _supressWarning = false;
            }
        }

        [Browsable(false)]
        public bool CanShowSampleRate {
            // Hidden only for a 48K-only device already at SR_48. Example: a 48K-only device at
            // SR_96 still shows it, so the rate can be moved back.
            get { return !(SoundwebModel.SampleRate48KOnly) || (SoundwebModel.SampleRate48KOnly && SampleRate != SampleRate.SR_48); }
        }

        [SituationalVisibility("CanShowSampleRate")]
        [Category("\t\tClock")]
        [DisplayName("Sample Rate")]
        [Description("The Sample Rate")]
        [SituationalReadonly("SampleRateEnabled")]
        public virtual SelectableSampleRate SelectableSampleRate {
            get {
                //Convert the sample rate to selectable sample rate (restricting users to 48 or 96 instead of 44.1)
                if (SampleRate == SampleRate.SR_96)
                    return SelectableSampleRate.SR_96;
                else
                    return SelectableSampleRate.SR_48;
            }
            set {
                // Any value other than SR_96 sets SR_48. The assignment goes through SampleRate,
                // so the dialog and pulldown reset apply.
                if (value == SelectableSampleRate.SR_96)
                    SampleRate = SampleRate.SR_96;
                else
                    SampleRate = SampleRate.SR_48;
            }
        }

        [Browsable(false)]
        public bool SampleRateEnabled {
            get {
                if (_ralrarexNode == null) return false;
                // Editable when the device is not 48K-only or is currently at SR_96, and only
                // while device access is enabled; with no node it returns false.
                return (!(_ralrarexNode.SampleRate48KOnly) || SampleRate == SampleRate.SR_96) && IsDeviceAccessEnabled;
            }
        }

        /// <summary>
        /// Gets or sets the selectable sample rate pulldown list.
        /// </summary>
        [SituationalVisibility("SampleRatePullDownListVisible")]
        [Category("\t\tClock")]
        [DisplayName("Sample Rate Pulldown")]
        [SituationalReadonly("SampleRatePullDownEnabled")]
        [Description("Sample rate pulldown frequency when an external sync source is being used")]
        public SelectableProperty SampleRatePullDownList { get; set; }

        [Browsable(false)]
        public virtual bool SampleRatePullDownListVisible {
            get {
                // Virtual; here it follows CanCreateAudioSurface.
                return CanCreateAudioSurface;
            }
        }

        [Browsable(false)]
        public SampleRatePulldown SampleRatePulldown {
            get { return SoundwebModel.SampleRatePulldown; }
            set {
                // SampleRatePullDownList reads its value through SampleRatePulldownWrapper, so the
                // grid must be refreshed to show the new choice.
                SoundwebModel.SampleRatePulldown = value;
                // Explicitly refresh the property so that the change is reflected in the property grid
                TeltaNexApplication.PropertyGrid.RefreshProperty(this, "SampleRatePullDownList");
            }
        }

        [Browsable(false)]
        public virtual bool SampleRatePullDownEnabled {
            get {
                // Always false in this class, so the pulldown shows read-only; the property is
                // virtual so subclasses can change that.
                return false;
            }
        }
        #endregion Sample Rate & Wire Rate Properties
        #endregion
        #endregion

        #region Process Objects - MVVM et al

        /// <summary>
        /// Runs once from the constructor; if the audio virtual device is missing or of another
        /// type, the list is empty and no handler is attached.
        /// </summary>
        private void AddProcessingObjects() {
            // At this point I have an object, now find all the processing object in the object tree and make viewmodels
            _audioVirtualDevice = _ralrarexNode.GetVirtualDevice(WireSurfaceType.AUDIO) as IAudioVirtualDevice;

            // Keeps only the processing objects among the audio device's wirable objects.
            IList<IWirableModel> wirableObjects = this.GetWirableObjects<IProcessingObject>(_audioVirtualDevice);

            AddWirableObjects(wirableObjects, _audioVirtualDevice);
        }

        /// <summary>
        /// Same steps as AddProcessingObjects, applied to the logic virtual device and its logic
        /// objects.
        /// </summary>
        private void AddLogicObjects() {
            _logicVirtualDevice = _ralrarexNode.GetVirtualDevice(WireSurfaceType.LOGIC) as ILogicVirtualDevice;

            IList<IWirableModel> wirableObjects = this.GetWirableObjects<ILogicObject>(_logicVirtualDevice);

            AddWirableObjects(wirableObjects, _logicVirtualDevice);
        }

        /// <summary>
        /// Handles the objects present now, then subscribes so later additions take the same path;
        /// Dispose removes the subscription.
        /// </summary>
        private void AddWirableObjects(IList<IWirableModel> wirableObjects, ISoundwebLondonVirtualDevice vd) {
            foreach (IWirableModel wirableModel in wirableObjects) {
                // Will add process obj and logic obj
                AddSoundWebLondonObject(wirableModel);
            }

            if (vd != null) {
                vd.WirableObjectsAdded += OnWirableObjectsAdded;
            }
        }

        private IList<IWirableModel> GetWirableObjects<T>(ISoundwebLondonVirtualDevice vd) {
            var list = new List<IWirableModel>();
            // A null device or one with no wirable objects yields an empty list.
            if (vd != null && vd.WirableObjects.Count() > 0) {
                foreach (T wirObj in vd.WirableObjects.OfType<T>()) {
                    // Each object of type T is cast to IWirableModel; an object that does not
                    // implement it throws InvalidCastException.
                    var val = (IWirableModel)wirObj;
                    list.Add(val);
                }
            }

            return list;
        }

        /// <summary>
        /// Only added items are handled; this handler ignores removals.
        /// </summary>
        private void OnWirableObjectsAdded(object sender, ListChangedEventArgs<IWirableModel> e) {
            foreach (IWirableModel soundWebLondonWirableObject in e.AddedItems) {
                // Will consume both process obj and logic obj
                AddSoundWebLondonObject(soundWebLondonWirableObject);
            }
        }

        /// <summary>
        /// Creates a control panel for one wirable object when it needs one; repeat calls for the
        /// same object do nothing once Panel is set.
        /// </summary>
        private void AddSoundWebLondonObject(IWirableModel listChangedEventArg) {
            var wirObj = listChangedEventArg as ISoundwebLondonObject;
            // Objects that are not ISoundwebLondonObject are logged as failures and skipped.
            if (wirObj == null) {
                TelnetLog.Fail("SoundwebLondonObject is null");
                return;
            }

            if (wirObj.Panel != null) {
                // Panel already created for this wirable object
                return;
            }

            // Only objects whose panel was open when saved get a panel, built from their stored
            // PanelFormId.
            if (wirObj.IsPanelOpenDuringSave) {
                wirObj.Panel = _controlPanelFactory.CreateAndAddControlPanel(wirObj, wirObj.PanelFormId);

                // Custom-panel objects then receive the current value of each London property,
                // keyed by property name, so the new panel starts in sync.
                if (wirObj is INeedCustomPanelUpdates) {
                    foreach (PropertyDescriptor propDesc in wirObj.Properties.OfType<ILondonProperty>()) {
                        ((INeedCustomPanelUpdates)wirObj).UpdateCustomProperties(propDesc.GetValue(wirObj), propDesc.Name);
                    }
                }
            }
        }

        #endregion Process Objects - MVVM et al

        #region Adding Helper Properties
        /// <summary>
        /// Bridges the enum to the grid's strings. The label follows the sample rate, not the
        /// stored enum: SR_48 shows "47.952 kHz" and any other rate shows "95.904 kHz".
        /// </summary>
        private object SampleRatePulldownWrapper {
            get {
                if (SampleRatePulldown == SampleRatePulldown.NONE) return NONE;
                if (SampleRate != SampleRate.SR_48) return FQ_95_904; else return FQ_47_952;
            }
            set {
                // Any string other than NONE stores SR_95904. Example: at SR_48, picking "47.952
                // kHz" stores SR_95904, and the getter shows "47.952 kHz" again.
                if (NONE.Equals(value))
                    SampleRatePulldown = SampleRatePulldown.NONE;
                else
                    SampleRatePulldown = SampleRatePulldown.SR_95904;
            }
        }

        /// <summary>
        /// Always returns two entries: NONE plus the one label that fits the current rate, by the
        /// same rule the wrapper getter uses.
        /// </summary>
        private IEnumerable<object> GetSampleRatePullDownList() {
            List<object> sampleRateList = new List<object>();
            sampleRateList.Add(NONE);
            if (SampleRate == SampleRate.SR_48) sampleRateList.Add(FQ_47_952); else sampleRateList.Add(FQ_95_904);
            return sampleRateList;
        }
        #endregion

        #region IDeviceViewModel Members

        /// <summary>
        /// Explicit interface member that forwards both get and set to the base class property.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy {
            get {
                return base.DisplayOptionsProxy;
            }
            set {
                base.DisplayOptionsProxy = value;
            }
        }
        #endregion
    }
}
