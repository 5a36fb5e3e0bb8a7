/*
 * Backs the Run Show ribbon tab. The RibbonComposition attributes give each method its tab, group,
 * order, tool type and label, and Start hands this object to the composer. Most commands only
 * switch state machine modes. Mode messages drive the tab's lifetime: entering run show caches the
 * modes it replaced, opens system meters, records solo state and subscribes to state variables
 * behind the input priority and AES buttons; leaving it drops those subscriptions. ExitRunShow
 * puts back the cached online mode, the circuit indications and the solo state. The Can*
 * properties gate tools on access rights and are re-raised on session and muting events.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Linq;

using Caliburn.Micro;
using Infragistics.Windows.Ribbon;
using PMComponents.Interfaces;
using Foundation;
using Foundation.Enumerations;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using PMAccessControl;
using PMComponents;
using PMComponents.ViewModels;
using ControlPanels;

namespace PMShell.ViewModels
{
    public class PMRunShowRibbonViewModel : PropertyChangedBase, IPMRunShowRibbonViewModel, IHandleModeChanged<IModeEnteredMessage>,
        IHandleModeChanged<IModeLeftMessage>, IHandleModeChanged<IModeEnteringMessage>, IHandle<ISessionChangedMessage>, IDisposable
    {
        /// <summary>
        /// Used to register this object, select tabs and locate the mute protection and solo
        /// buttons; _ribbonComposer below is used only for the FindControl lookups of the status
        /// buttons.
        /// </summary>
        private readonly IRibbonComposer _composer;
        private readonly IStateMachine _stateMachine;
        private readonly IEventAggregator _events;
        private readonly IActiveDocumentTracker _activeDocumentTracker;
        private readonly IRibbonComposer _ribbonComposer;
        /// <summary>
        /// Modes left at the moment run show was entered. It is filled in
        /// Handle(IModeEnteredMessage), read once by RestoreCachedMode and emptied when run show is
        /// left by any other route.
        /// </summary>
        private readonly HashSet<Enum> _cachedMode;
        /// <summary>
        /// Passed by ref to the PMShellViewModel image helpers, which may assign it, so a tool they
        /// find can be kept across calls.
        /// </summary>
        private ButtonTool _muteProtectionButton;
        private ButtonTool _soloButton;
        /// <summary>
        /// Solo state recorded on entering run show; null outside run show. ExitRunShow compares it
        /// with the current solo mode and then resets it to null.
        /// </summary>
        private bool? _isSolo;
        /// <summary>
        /// Found lazily by SetupInputPriority and kept afterwards; every later update writes its
        /// images.
        /// </summary>
        private RadioButtonTool _inputPriorityButton;
        private readonly BitmapImage _inputPriorityOKLargeIcon;
        private readonly BitmapImage _inputPriorityOKSmallIcon;
        private readonly BitmapImage _inputPriorityWarningLargeIcon;
        private readonly BitmapImage _inputPriorityWarningSmallIcon;
        private readonly BitmapImage _inputPriorityErrorLargeIcon;
        private readonly BitmapImage _inputPriorityErrorSmallIcon;
        private RadioButtonTool _AESStatusButton;
        private readonly BitmapImage _AESStatusOKLargeIcon;
        private readonly BitmapImage _AESStatusOKSmallIcon;
        private readonly BitmapImage _AESStatusErrorLargeIcon;
        private readonly BitmapImage _AESStatusErrorSmallIcon;

        private readonly IPMVenueViewModel _pmVenueViewModel;

        /// <summary>
        /// Circuit indications shown on the venue just before run show was entered. They stay
        /// Unknown until Handle(IModeEnteringMessage) sees RunShow, and are reset when run show is
        /// left.
        /// </summary>
        private CircuitIndications _rackCircuit = CircuitIndications.Unknown;
        private CircuitIndications _speakerCircuit = CircuitIndications.Unknown;

        /// <summary>
        /// State variables whose SvChanged event is hooked to UpdateInputPriorityState. Every entry
        /// added here must be unhooked by ClearoutInputPriority.
        /// </summary>
        private List<StateVariable> _inputPrioritySVs = new List<StateVariable>();
        /// <summary>
        /// Same pairing as above, for UpdateAESStatusState and ClearoutAESStatus.
        /// </summary>
        private List<StateVariable> _AESStatusSVs = new List<StateVariable>();

        public PMRunShowRibbonViewModel(IRibbonComposer composer, IStateMachine stateMachine, IEventAggregator events, 
            IPMVenueViewModel pmVenueViewModel, IActiveDocumentTracker documentTracker, IRibbonComposer ribbonComposer)
        {
            GuardClause.Confirm("PMRunShowRibbonViewModel", composer, stateMachine, events, documentTracker, ribbonComposer);

            _composer = composer;
            _stateMachine = stateMachine;
            _events = events;
            // Subscribing to the aggregator is what delivers ISessionChangedMessage to Handle
            // below.
            _events.Subscribe(this);
            _cachedMode = new HashSet<Enum>();

            _pmVenueViewModel = pmVenueViewModel;
            _activeDocumentTracker = documentTracker;
            _ribbonComposer = ribbonComposer;

            // These subscriptions decide which mode changes reach the three IHandleModeChanged
            // handlers. The mute protection and solo entries are needed so the button images
            // refresh when those modes change.
            _stateMachine.Subscribe(this, PMMainWorkflow.RunShow);
            _stateMachine.Subscribe(this, PMRunShow.ShowMeters);
            _stateMachine.Subscribe(this, PMRunShow.CircuitMeters);
            _stateMachine.Subscribe(this, PMMuteProtection.On);
            _stateMachine.Subscribe(this, PMMuteProtection.Off);
            _stateMachine.Subscribe(this, PMSoloMode.Off);
            _stateMachine.Subscribe(this, PMSoloMode.On);

            // MuteMediator may not exist yet when this runs; in that case no muting handlers are
            // attached, and Dispose makes the same check.
            if (MuteMediator.Instance != null)
            {
                MuteMediator.Instance.MutingChanged += OnMutingChanged;
                MuteMediator.Instance.SoloMultipleOrMuteProtectionChanged += OnSoloMultipleOrMuteProtectionChanged;
            }

            // Initialize and cache static bitmap images here as well (construct these once)
            _inputPriorityOKLargeIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/LargeIcons/Input Priority Status.png"));
            _inputPriorityOKSmallIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/SmallIcons/Input Priority Status.png"));
            _inputPriorityWarningLargeIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/LargeIcons/Input Priority Warning.png"));
            _inputPriorityWarningSmallIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/SmallIcons/Input Priority Warning.png"));
            _inputPriorityErrorLargeIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/LargeIcons/Input Priority Error.png"));
            _inputPriorityErrorSmallIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/SmallIcons/Input Priority Error.png"));
            // Frozen bitmaps are immutable in WPF and can be shared across threads. The same
            // instances are assigned to the buttons on every status update.
            _inputPriorityOKLargeIcon.Freeze();
            _inputPriorityOKSmallIcon.Freeze();
            _inputPriorityWarningLargeIcon.Freeze();
            _inputPriorityWarningSmallIcon.Freeze();
            _inputPriorityErrorLargeIcon.Freeze();
            _inputPriorityErrorSmallIcon.Freeze();

            _AESStatusOKLargeIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/LargeIcons/AES.png"));
            _AESStatusOKSmallIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/SmallIcons/AES.png"));
            _AESStatusErrorLargeIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/LargeIcons/AES Error.png"));
            _AESStatusErrorSmallIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/SmallIcons/AES Error.png"));
            _AESStatusOKLargeIcon.Freeze();
            _AESStatusOKSmallIcon.Freeze();
            _AESStatusErrorLargeIcon.Freeze();
            _AESStatusErrorSmallIcon.Freeze();
        }

        /// <summary>
        /// Detaches only the two MuteMediator handlers attached in the constructor, using the same
        /// null check.
        /// </summary>
        public void Dispose()
        {
            if (MuteMediator.Instance != null)
            {
                MuteMediator.Instance.MutingChanged -= OnMutingChanged;
                MuteMediator.Instance.SoloMultipleOrMuteProtectionChanged -= OnSoloMultipleOrMuteProtectionChanged;
            }
        }

        public void Start()
        {
            // The composer reads this object, including its RibbonComposition attributes, to build
            // the Run Show tab tools.
            _composer.Add(this);
        }

        public void Stop()
        {
        }

        /// <summary>
        /// Every monitor-group button and Exit Run Show share the RMMenus check; the other groups
        /// use their own access functions.
        /// </summary>
        public bool CanShowSystemMeters
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMMenus)); }
        }

        [RibbonComposition("System Meters", RibbonTabs.PMRunShow, RibbonGroups.PMRunShowMonitor, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "System Meters")]
        public void ShowSystemMeters()
        {
            // The mode changes and the meter selection run inside a SuspendAction scope of type
            // AllExceptScreenRedraw, and the using block ends it even if a mode change throws.
            using (new SuspendAction(SuspendAction.SuspendActionType.AllExceptScreenRedraw))
            {
                // Monitor buttons first change to PMModeFunctions.ExitRunShow and then to the
                // target PMRunShow mode.
                _stateMachine.ChangeMode(PMModeFunctions.ExitRunShow);
                _stateMachine.ChangeMode(PMRunShow.ShowMeters);
                // Keeps the input or output side chosen before. Example: with CircuitMeters active
                // and sub-mode InMeters, this button ends in ShowInputMeters, which sees
                // ShowMeters and changes the sub-mode to Input.
                ShowAppropriateMeterType();
            }
        }

        public bool CanShowCircuitMeters
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMMenus)); }
        }

        [RibbonComposition("Circuit Meters", RibbonTabs.PMRunShow, RibbonGroups.PMRunShowMonitor, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Circuit Meters")]
        public void ShowCircuitMeters()
        {
            using (new SuspendAction(SuspendAction.SuspendActionType.AllExceptScreenRedraw))
            {
                _stateMachine.ChangeMode(PMModeFunctions.ExitRunShow);
                _stateMachine.ChangeMode(PMRunShow.CircuitMeters);
                ShowAppropriateMeterType();
            }
        }

        public bool CanShowLoad
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMMenus)); }
        }

        [RibbonComposition("Load", RibbonTabs.PMRunShow, RibbonGroups.PMRunShowMonitor, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Load")]
        public void ShowLoad()
        {
            // Unlike the two meter views, this and the other monitor views below do not touch the
            // meter type or kind.
            _stateMachine.ChangeMode(PMModeFunctions.ExitRunShow);
            _stateMachine.ChangeMode(PMRunShow.LoadMode);
        }
        public bool CanShowCircuitThermal
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMMenus)); }
        }

        [RibbonComposition("Circuit Thermal", RibbonTabs.PMRunShow, RibbonGroups.PMRunShowMonitor, 6, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Circuit Thermal")]
        public void ShowCircuitThermal()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ExitRunShow);
            _stateMachine.ChangeMode(PMRunShow.CircuitThermalMode);
        }
        public bool CanShowCircuitAC
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMMenus)); }
        }

        [RibbonComposition("Circuit AC", RibbonTabs.PMRunShow, RibbonGroups.PMRunShowMonitor, 8, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Circuit AC")]
        public void ShowCircuitAC()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ExitRunShow);
            _stateMachine.ChangeMode(PMRunShow.CircuitACMode);
        }

        public bool CanShowSystemHealth
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMMenus)); }
        }

        [RibbonComposition("System Health", RibbonTabs.PMRunShow, RibbonGroups.PMRunShowMonitor, 10, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "System Health")]
        public void ShowSystemHealth()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ExitRunShow);
            _stateMachine.ChangeMode(PMRunShow.SystemHealthMode);
        }

        public bool CanShowInputPriority
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMMenus)); }
        }

        [RibbonComposition("Input Priority Status", RibbonTabs.PMRunShow, RibbonGroups.PMRunShowMonitor, 12, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Input Priority Status")]
        public void ShowInputPriority()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ExitRunShow);
            _stateMachine.ChangeMode(PMRunShow.PriorityInputMode);
        }
        public bool CanShowAESStatus
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMMenus)); }
        }

        [RibbonComposition("AES", RibbonTabs.PMRunShow, RibbonGroups.PMRunShowMonitor, 14, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "AES")]
        public void ShowAESStatus()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ExitRunShow);
            _stateMachine.ChangeMode(PMRunShow.AESMode);
        }

        public void SeparatorDummy1()
        {
            // Does nothing
        }

        [RibbonComposition("Output Meters", RibbonTabs.PMRunShow, RibbonGroups.PMMonitor, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Output Meters")]
        public void ShowOutputMeters()
        {
            // Order matters. The meter type mode is set first, and then the sub-mode matching
            // whichever meters view is active. If neither ShowMeters nor CircuitMeters is active,
            // the sub-mode is left unchanged.
            _stateMachine.ChangeMode(PMMeterType.Output);
            if (_stateMachine.IsInMode(PMRunShow.ShowMeters))
            {
                _stateMachine.ChangeMode(PMRunShowMeterSubModeType.Output);
            }
            else if (_stateMachine.IsInMode(PMRunShow.CircuitMeters))
            {
                _stateMachine.ChangeMode(PMRunShowMeterSubModeType.OutMeters);
            }
            // The creation helper, the published event and the state machine are kept in step, so
            // each path that changes the meter type must update all three.
            MeterControlsCreationHelper.Instance.MeterType = MeterTypes.Output;
            _events.Publish(new PMMeterTypeChangeEvent { NewType = PMMeterType.Output });
            // Re-applies Peak or RMS after the type change, so listeners also receive a kind event
            // for the new type.
            ShowApporpriateMeterKind();
        }

        [RibbonComposition("Input Meters", RibbonTabs.PMRunShow, RibbonGroups.PMMonitor, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Input Meters")]
        public void ShowInputMeters()
        {
            // Mirror of ShowOutputMeters: ShowMeters maps to Input and CircuitMeters maps to
            // InMeters.
            _stateMachine.ChangeMode(PMMeterType.Input);
            if (_stateMachine.IsInMode(PMRunShow.ShowMeters))
            {
                _stateMachine.ChangeMode(PMRunShowMeterSubModeType.Input);
            }
            else if (_stateMachine.IsInMode(PMRunShow.CircuitMeters))
            {
                _stateMachine.ChangeMode(PMRunShowMeterSubModeType.InMeters);
            }
            MeterControlsCreationHelper.Instance.MeterType = MeterTypes.Input;
            _events.Publish(new PMMeterTypeChangeEvent { NewType = PMMeterType.Input });
            ShowApporpriateMeterKind();
        }

        [RibbonComposition("Max AC", RibbonTabs.PMRunShow, RibbonGroups.PMMonitor, 8, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Max AC")]
        public void ShowMaxAC()
        {
            // Only changes the AC display mode; no event is published and no helper is updated.
            _stateMachine.ChangeMode(PMShowACType.MaxAC);
        }

        [RibbonComposition("Min AC", RibbonTabs.PMRunShow, RibbonGroups.PMMonitor, 10, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Min AC")]
        public void ShowMinAC()
        {
            _stateMachine.ChangeMode(PMShowACType.MinAC);
        }
        public void SeparatorDummy2()
        {
            // Does nothing
        }

        [RibbonComposition("Peak", RibbonTabs.PMRunShow, RibbonGroups.PMMonitor, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Peak")]
        public void ShowPeakMeters()
        {
            // Mode, creation helper attribute and kind event are updated together, as in
            // ShowRMSMeters. Handle(IModeLeftMessage) also calls this to reset the kind when run
            // show is left.
            _stateMachine.ChangeMode(PMMeterKind.Peak);
            MeterControlsCreationHelper.Instance.MeterAttribute = MeterAttributes.Peak;
            _events.Publish(new PMMeterKindChangeEvent { NewKind = PMMeterKind.Peak });
        }

        [RibbonComposition("RMS", RibbonTabs.PMRunShow, RibbonGroups.PMMonitor, 6, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "RMS")]
        public void ShowRMSMeters()
        {
            _stateMachine.ChangeMode(PMMeterKind.RMS);
            MeterControlsCreationHelper.Instance.MeterAttribute = MeterAttributes.RMS;
            _events.Publish(new PMMeterKindChangeEvent { NewKind = PMMeterKind.RMS });
        }

        public void SeparatorDummy3()
        {
            // Does nothing
        }

        public bool CanShowDelay
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMAdvanced)); }
        }

        [RibbonComposition("Group Delay", RibbonTabs.PMRunShow, RibbonGroups.PMModeFunctions, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Group Delay")]
        public void ShowDelay()
        {
            // Changing to PMRunShow.Nothing first takes down the active run show view before the
            // delay tool is opened. Mute Matrix and Group EQ follow the same pattern.
            _stateMachine.ChangeMode(PMRunShow.Nothing);
            _stateMachine.ChangeMode(PMModeFunctions.ShowDelay);
        }

        [RibbonComposition("Seconds", RibbonTabs.PMRunShow, RibbonGroups.PMModeFunctions, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Seconds")]
        public void ShowDelaySeconds()
        {
            // The three unit buttons change only PMDelayType and leave the delay view itself
            // alone.
            _stateMachine.ChangeMode(PMDelayType.Seconds);
        }

        [RibbonComposition("Feet", RibbonTabs.PMRunShow, RibbonGroups.PMModeFunctions, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Feet")]
        public void ShowDelayFeet()
        {
            _stateMachine.ChangeMode(PMDelayType.Feet);
        }

        [RibbonComposition("Meters", RibbonTabs.PMRunShow, RibbonGroups.PMModeFunctions, 6, ToolType.Button, RibbonToolSizingMode.ImageAndTextNormal, "Meters")]
        public void ShowDelayMeters()
        {
            _stateMachine.ChangeMode(PMDelayType.Meters);
        }
        [RibbonComposition("Group EQ", RibbonTabs.PMRunShow, RibbonGroups.PMModeFunctions, 8, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Group EQ")]
        public void ShowGroupEQ()
        {
            _stateMachine.ChangeMode(PMRunShow.Nothing);
            _stateMachine.ChangeMode(PMModeFunctions.ShowGroupingTool);
        }

        public bool CanShowGroupEQ
        {
            get
            {
                // Needs all three conditions: RMEQ access, an existing grouping toolbox view model
                // and a valid EQ tuning selection. If the view model is missing, the result is
                // false.
                var vm = MuteMediator.Instance.GroupingToolboxVM;
                return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMEQ) && vm != null && vm.IsValidEQTuningSelection);
            }           
        }
        public bool CanShowArrayVolume
        {
            get
            {
                return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMArrayControl));
            }
        }
        [RibbonComposition("Array Volume", RibbonTabs.PMRunShow, RibbonGroups.PMModeFunctions, 12, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Array Volume")]
        public void ShowArrayVolume()
        {
            // Changes only the mode function and does not first switch to PMRunShow.Nothing, as
            // the delay, EQ and mute matrix buttons do.
            _stateMachine.ChangeMode(PMModeFunctions.ShowArrayVolume);
        }
        public bool CanShowArrayLevelAndShading
        {
            get
            {
                return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMArrayLevel));
            }
        }
        [RibbonComposition("Array Level and Shading", RibbonTabs.PMRunShow, RibbonGroups.PMModeFunctions, 10, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Array Level and Shading")]
        public void ShowArrayLevelAndShading()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ShowArrayLevelAndShading);
        }
        public void SeparatorDummy4()
        {
            // Does nothing
        }

        public bool CanShowMuteMatrix
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMRouting)); }
        }

        [RibbonComposition("Mute Matrix", RibbonTabs.PMRunShow, RibbonGroups.MuteProtection, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Mute Matrix")]
        public void ShowMuteMatrix()
        {
            _stateMachine.ChangeMode(PMRunShow.Nothing);
            _stateMachine.ChangeMode(PMModeFunctions.ShowMuteMatrix);
        }

        public bool CanToggleMuteProtection
        {
            get
            {
                return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMMuting));
            }
        }

        [RibbonComposition("Mute Protection", RibbonTabs.PMRunShow, RibbonGroups.MuteProtection, 2, ToolType.ToggleButton, RibbonToolSizingMode.ImageAndTextLarge, "Mute Protection")]
        public void ToggleMuteProtection()
        {
            // Flips between the two modes based on the current one. The toggle image follows
            // through Handle(IModeEnteredMessage), because both modes are subscribed.
            _stateMachine.ChangeMode(_stateMachine.IsInMode(PMMuteProtection.On) ? PMMuteProtection.Off : PMMuteProtection.On);
        }
        public void SeparatorDummy5()
        {
            // Does nothing
        }
        public bool CanExitRunShow
        {
            get { return (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RMMenus)); }
        }
        [RibbonComposition("Exit Run Show", RibbonTabs.PMRunShow, RibbonGroups.Exit, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Exit Run Show")]
        public void ExitRunShow()
        {
            // Leaves run show by entering system identification and brings the Home tab forward.
            _stateMachine.ChangeMode(PMPreShowWorkflow.SystemIdentification);
            _composer.SelectTab(RibbonTabs.PMHome);
            
            // Puts back the speaker and rack indications captured in Handle(IModeEnteringMessage);
            // if none were captured they are Unknown.
            _pmVenueViewModel.SetCircuitIndication(_speakerCircuit, _rackCircuit, false);
            // Restored after leaving run show, so the cached online mode is applied on top of
            // system identification.
            RestoreCachedMode();

            // Solo is restored only when a value was recorded and it differs now. Example: run
            // show entered with solo on, so _isSolo is true; solo is turned off meanwhile, so
            // isInSoloBefore is false; solo is changed back to On.
            var isInSoloBefore = _stateMachine.IsInMode(PMSoloMode.On);
            if (_isSolo != null && isInSoloBefore != _isSolo)
            {
                if (_isSolo.Value)
                {
                    _stateMachine.ChangeMode(PMSoloMode.On);
                }
                else
                {
                    _stateMachine.ChangeMode(PMSoloMode.Off);
                }
            }

            // Cleared so a later exit without a fresh entry leaves solo alone.
            _isSolo = null;
        }

        public void Handle(IModeEnteringMessage message)
        {
            // if about to enter run show, remember the rack and speaker circuit indications shown
            if (message.CallingMode.Equals(PMMainWorkflow.RunShow))
            {
                _rackCircuit = _pmVenueViewModel.RackCircuitTypeShown;
                _speakerCircuit = _pmVenueViewModel.SpeakerCircuitTypeShown;
            }
        }

        public void Handle(IModeEnteredMessage message)
        {
            // Switch-in requires RunShow to be the entered mode without also being among the modes
            // left, so re-entering RunShow from itself does nothing here. Switch-out is any other
            // entered mode that left RunShow behind.
            var shouldSwitchIn = message.CallingMode.Equals(PMMainWorkflow.RunShow)
                && !message.ModesLeft.Contains(PMMainWorkflow.RunShow);
            var shouldSwitchOut = !message.CallingMode.Equals(PMMainWorkflow.RunShow)
                && message.ModesLeft.Contains(PMMainWorkflow.RunShow);

            if (shouldSwitchIn)
            {
                // The cache is replaced and not merged, so only the latest entry's modes are
                // restored.
                _cachedMode.Clear();
                foreach (var mode in message.ModesLeft)
                {
                    _cachedMode.Add(mode);
                }

                // Opens system meters as the default view on every entry.
                ShowSystemMeters();

                // cache if session was solo mode
                _isSolo = _stateMachine.IsInMode(PMSoloMode.On);

                // Both setups run after the meters view is shown and read state variables from the
                // active document at this moment.
                SetupInputPriority();
                SetupAESStatus();
            }

            if (shouldSwitchOut)
            {
                // On switch-out the cache and saved indications are dropped and all state variable
                // handlers are unhooked, so status updates stop touching the buttons.
                _cachedMode.Clear();
                _rackCircuit = CircuitIndications.Unknown;
                _speakerCircuit = CircuitIndications.Unknown;
                ClearoutInputPriority();
                ClearoutAESStatus();
            }

            // Runs for every entered message, not only run show transitions, so the mute
            // protection and solo images track their subscribed modes.
            PMShellViewModel.SetMuteProtectionButtonImage(_composer, RibbonTabs.PMRunShow, ref _muteProtectionButton, _stateMachine.IsInMode(PMMuteProtection.On));
            PMShellViewModel.SetSoloButtonImage(_composer, RibbonTabs.PMRunShow, ref _soloButton, _stateMachine.IsInMode(PMSoloMode.On));
        }

        public void Handle(IModeLeftMessage message)
        {
            // Leaving run show resets the meter sub-mode to Undefined and the kind to Peak, so the
            // next entry starts from output peak meters. The return skips the thermal mapping
            // below.
            if (message.CallingMode.Equals(PMMainWorkflow.RunShow))
            {
                _stateMachine.ChangeMode(PMRunShowMeterSubModeType.Undefined);
                ShowPeakMeters();
                return;
            }

            // Applies only when one meters view is left for something other than the other meters
            // view. Example: in CircuitMeters with OutMeters, pressing Circuit Thermal leaves
            // CircuitMeters without entering ShowMeters, so the sub-mode becomes OutVsThermal.
            // Moving between the two meters views keeps the sub-mode as it is.
            if ((message.CallingMode.Equals(PMRunShow.CircuitMeters) && !message.ModesEntered.Contains(PMRunShow.ShowMeters)) 
                || (message.CallingMode.Equals(PMRunShow.ShowMeters) && !message.ModesEntered.Contains(PMRunShow.CircuitMeters)))
            {
                if (_stateMachine.IsInMode(PMRunShowMeterSubModeType.OutMeters) || _stateMachine.IsInMode(PMRunShowMeterSubModeType.Output))
                {
                    _stateMachine.ChangeMode(PMRunShowMeterSubModeType.OutVsThermal);
                }
                else if (_stateMachine.IsInMode(PMRunShowMeterSubModeType.InMeters) || _stateMachine.IsInMode(PMRunShowMeterSubModeType.Input))
                {
                    _stateMachine.ChangeMode(PMRunShowMeterSubModeType.InputVsThermal);
                }
            }

        }
        public void Handle(ISessionChangedMessage message)
        {
            // The access checks are evaluated on each get, so raising every Can* property lets
            // bound tools re-read their enabled state for the new session.
            NotifyOfPropertyChange(() => CanShowSystemMeters);
            NotifyOfPropertyChange(() => CanShowLoad);
            NotifyOfPropertyChange(() => CanShowCircuitThermal);
            NotifyOfPropertyChange(() => CanShowCircuitAC);
            NotifyOfPropertyChange(() => CanShowSystemHealth);
            NotifyOfPropertyChange(() => CanExitRunShow);
            NotifyOfPropertyChange(() => CanShowCircuitMeters);
            NotifyOfPropertyChange(() => CanShowDelay);
            NotifyOfPropertyChange(() => CanShowGroupEQ);
            NotifyOfPropertyChange(() => CanShowMuteMatrix);
            NotifyOfPropertyChange(() => CanToggleMuteProtection);
            NotifyOfPropertyChange(() => CanShowArrayVolume);
            NotifyOfPropertyChange(() => CanShowArrayLevelAndShading);
            NotifyOfPropertyChange(() => CanShowInputPriority);
            NotifyOfPropertyChange(() => CanShowAESStatus);
        }

        private void OnMutingChanged(object sender, EventArgs e)
        {
            // Both MuteMediator handlers only re-raise the mute protection guard so bound tools
            // re-query it.
            NotifyOfPropertyChange(() => CanToggleMuteProtection);
        }

        private void OnSoloMultipleOrMuteProtectionChanged(object sender, EventArgs e)
        {
            NotifyOfPropertyChange(() => CanToggleMuteProtection);
        }

        private void RestoreCachedMode()
        {
            // Nothing is restored when run show was never entered, or when the cache was already
            // consumed.
            if (_cachedMode == null || _cachedMode.Count <= 0)
            {
                return;
            }

            // The first match wins, in this order: Advanced, Channel, Device, Venue, then System
            // as the fallback. Advanced, Venue and the System fallback also open the mute matrix;
            // Channel and Device do not.
            if (_cachedMode.Contains(PMOnlineControl.AdvancedMode))
            {
                _stateMachine.ChangeMode(PMOnlineControl.AdvancedMode);
                _stateMachine.ChangeMode(PMModeFunctions.ShowMuteMatrix);
            }
            else if (_cachedMode.Contains(PMOnlineControl.ChannelMode))
            {
                _stateMachine.ChangeMode(PMOnlineControl.ChannelMode);
            }
            else if (_cachedMode.Contains(PMOnlineControl.DeviceMode))
            {
                _stateMachine.ChangeMode(PMOnlineControl.DeviceMode);
            }
            else if (_cachedMode.Contains(PMOnlineControl.VenueMode))
            {
                _stateMachine.ChangeMode(PMOnlineControl.VenueMode);
                _stateMachine.ChangeMode(PMModeFunctions.ShowMuteMatrix);
            }
            else
            {
                _stateMachine.ChangeMode(PMOnlineControl.SystemMode);
                _stateMachine.ChangeMode(PMModeFunctions.ShowMuteMatrix);
            }

            // Emptied so the cache is used only once.
            _cachedMode.Clear();
        }
        private void ShowAppropriateMeterType()
        {
            // Any of the three input sub-modes selects input meters. Everything else, including
            // Undefined and OutVsThermal, falls through to output.
            if (_stateMachine.IsInMode(PMRunShowMeterSubModeType.InputVsThermal) 
                || _stateMachine.IsInMode(PMRunShowMeterSubModeType.InMeters)
                || _stateMachine.IsInMode(PMRunShowMeterSubModeType.Input))
            {
                ShowInputMeters();
                return;
            }

            ShowOutputMeters();
        }

        private void ShowApporpriateMeterKind()
        {
            // RMS is kept only if it is the active kind; any other state ends in Peak.
            if (_stateMachine.IsInMode(PMMeterKind.RMS))
            {
                ShowRMSMeters();
            }
            else
            {
                ShowPeakMeters();
            }
         }
        private void SetupInputPriority()
        {
            // The tool is looked up once by its method name and cached. If it is not a
            // RadioButtonTool, TelnetLog.Assert reports it and setup stops before any state
            // variable is gathered.
            if (_inputPriorityButton == null)
            {
                _inputPriorityButton = _ribbonComposer.FindControl(RibbonTabs.PMRunShow, RibbonGroups.PMRunShowMonitor, "ShowInputPriority") as RadioButtonTool;
                TelnetLog.Assert(_inputPriorityButton != null);
                if (_inputPriorityButton == null) return;
            }          

            GatherInputPrioritySVs();

            // Null sender and variable, together with SV_CHANGE_ATT, pass the update filter, so
            // the icon reflects the gathered values right away.
            UpdateInputPriorityState(null, null, eSvChangeType.SV_CHANGE_ATT);
        }

        private void GatherInputPrioritySVs()
        {
            // Without an active venue document, nothing is gathered and the list stays as it is.
            if ((_activeDocumentTracker == null) || (_activeDocumentTracker.ActiveDocument == null)) return;

            var vm = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;
            if (vm == null) return;
            var collection = vm.GetElements<ISpeakerCollectionBaseViewModel>();
            if (collection == null) return;

            var speakerCollections = collection as IEnumerable<ISpeakerCollectionBaseViewModel>;
            foreach (var item in speakerCollections)
            {
                foreach (var circuit in item.CircuitGridModel.GetCircuits())
                {
                    // The circuit cast is unchecked, so every circuit returned here must be a
                    // SpeakerCircuit; bandpasses, in contrast, are filtered with as.
                    var speakerCircuit = (SpeakerCircuit)circuit;

                    foreach (var x in speakerCircuit.Bandpasses)
                    {
                        var bp = x.AssociatedBandpass as RackBandpass;
                        if (bp == null) continue;

                        var device = (IChannelData)bp;

                        // The redundancy status monitor variable is looked up per device key and
                        // channel. A null result means that channel has none, and it is skipped.
                        var sv = PMAmplifierSVTableBasic.GetMonitorParameter(device.DeviceKey, device.ChannelNumber, PMMonitorParameterType.mptREDUNDANCYSTATUS);
                        if (sv != null)
                        {
                            _inputPrioritySVs.Add(sv);
                            // Each variable added to the list is also hooked, so the button
                            // updates whenever any one of them changes.
                            sv.SvChanged += UpdateInputPriorityState;
                        }
                    }
                }
            }
        }

        private void UpdateInputPriorityState(object Sender, StateVariable theSv, eSvChangeType type)
        {
            // simple update this button image to reflect system state, either w/o lme activity or if it passed in a specific sv e.g. from olddead
            if (type != eSvChangeType.SV_CHANGE_ATT) return;

            // Starts at 3 and keeps the lowest value seen. With an empty list it stays 3, and
            // values above 3 never raise it.
            byte lowStatus = 3;

            foreach (var sv in _inputPrioritySVs)
            {
                var status = (byte)sv.Value;
                if (status < lowStatus) lowStatus = status;
            }

            // 3 selects the OK icons, 2 the warning icons, and anything lower the error icons.
            // Example: values {3, 2, 0} give 0, so the error icons are used.
            if (lowStatus == 3)
            {
                _inputPriorityButton.LargeImage = _inputPriorityOKLargeIcon;
                _inputPriorityButton.SmallImage = _inputPriorityOKSmallIcon;
            }
            else if (lowStatus == 2)
            {
                _inputPriorityButton.LargeImage = _inputPriorityWarningLargeIcon;
                _inputPriorityButton.SmallImage = _inputPriorityWarningSmallIcon;
            }
            else
            {
                _inputPriorityButton.LargeImage = _inputPriorityErrorLargeIcon;
                _inputPriorityButton.SmallImage = _inputPriorityErrorSmallIcon;
            }

            // Forces the tool to redraw with the new images.
            _inputPriorityButton.InvalidateVisual();
        }

        private void ClearoutInputPriority()
        {
            // Unhooks each handler before emptying the list; clearing the list alone would leave
            // the variables still calling back.
            _inputPrioritySVs.ForEach(sv => sv.SvChanged -= UpdateInputPriorityState);
            _inputPrioritySVs.Clear();
        }

        private void SetupAESStatus()
        {
            if (_AESStatusButton == null)
            {
                // Same lazy lookup as the input priority tool, using the method name
                // "ShowAESStatus".
                _AESStatusButton = _ribbonComposer.FindControl(RibbonTabs.PMRunShow, RibbonGroups.PMRunShowMonitor, "ShowAESStatus") as RadioButtonTool;
                TelnetLog.Assert(_AESStatusButton != null);
                if (_AESStatusButton == null) return;
            }

            GatherAESStatusSVs();

            // Forces an initial refresh through the SV_CHANGE_ATT filter.
            UpdateAESStatusState(null, null, eSvChangeType.SV_CHANGE_ATT);
        }

        private void GatherAESStatusSVs()
        {
            if ((_activeDocumentTracker == null) || (_activeDocumentTracker.ActiveDocument == null)) return;

            var vm = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;
            if (vm == null) return;
            var collection = vm.GetElements<ISpeakerCollectionBaseViewModel>();
            if (collection == null) return;

            var speakerCollections = collection as IEnumerable<ISpeakerCollectionBaseViewModel>;
            foreach (var item in speakerCollections)
            {
                foreach (var circuit in item.CircuitGridModel.GetCircuits())
                {
                    var speakerCircuit = (SpeakerCircuit)circuit;

                    foreach (var x in speakerCircuit.Bandpasses)
                    {
                        var bp = x.AssociatedBandpass as RackBandpass;
                        if (bp == null) continue;

                        var device = (IChannelData)bp;

                        // Same walk as GatherInputPrioritySVs, but it reads the AES health monitor
                        // variable for each rack bandpass channel.
                        var sv = PMAmplifierSVTableBasic.GetMonitorParameter(device.DeviceKey, device.ChannelNumber, PMMonitorParameterType.mptAESHEALTH);
                        if (sv != null)
                        {
                            _AESStatusSVs.Add(sv);
                            sv.SvChanged += UpdateAESStatusState;
                        }
                    }
                }
            }
        }

        private void UpdateAESStatusState(object Sender, StateVariable theSv, eSvChangeType type)
        {
            // simple update this button image to reflect system state, either w/o lme activity or if it passed in a specific sv e.g. from olddead
            if (type != eSvChangeType.SV_CHANGE_ATT) return;

            // OK only if every value is at least 1; a single 0 selects the error icons. TrueForAll
            // returns true for an empty list, so no variables also shows OK.
            if (_AESStatusSVs.TrueForAll(sv => (byte)sv.Value >= (byte)1))
            {
                _AESStatusButton.LargeImage = _AESStatusOKLargeIcon;
                _AESStatusButton.SmallImage = _AESStatusOKSmallIcon;
            }
            else
            {
                _AESStatusButton.LargeImage = _AESStatusErrorLargeIcon;
                _AESStatusButton.SmallImage = _AESStatusErrorSmallIcon;
            }
            _AESStatusButton.InvalidateVisual();
        }

        private void ClearoutAESStatus()
        {
            // Pairs with GatherAESStatusSVs: each handler is unhooked, then the list is emptied.
            _AESStatusSVs.ForEach(sv => sv.SvChanged -= UpdateAESStatusState);
            _AESStatusSVs.Clear();
        }

    }
}
