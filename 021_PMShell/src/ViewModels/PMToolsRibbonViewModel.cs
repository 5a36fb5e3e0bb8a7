/*
 * Backs the Setup-tab ribbon tools. These launch external tools and dialogs, run venue-wide
 * front-panel, preset, refresh and sleep commands, open and locate selected devices, readdress
 * them by HiQnet or IP, and align or space selected groups on the canvas. Each action method is
 * paired with a Can… guard, which reads the shared selection lists, the state machine and access
 * control. Handle(SelectionEvent) rebuilds those lists and then raises change notifications so the
 * ribbon re-queries the guards. Start registers the instance with the ribbon composer, and Dispose
 * undoes the event, state-machine and network subscriptions made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using AccessControl;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Foundation.Interfaces.Device;
using Foundation.Interfaces.Factories;
using Foundation.Interfaces.Venue;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Infragistics.Windows.Ribbon;
using PMAccessControl;
using PMComponents;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using PMShell.Ribbon.ViewModels;
using Utilities;
using Utilities.ViewModels;
using Venue.ViewModels;

namespace PMShell.ViewModels
{
    public partial class PMToolsRibbonViewModel : PropertyChangedBase, IPMToolsRibbonViewModel, 
                                          IHandle<SelectionEvent>, 
                                          IHandle<ISessionChangedMessage>, 
                                          ISupportLayout<Point>,
                                          IHandle<PMAmplifyEvent>,
                                          IHandle<FileNewEvent>,
                                          IHandle<NotifyClipboardMessages>
    {
        #region Constants & Data Members
        /// <summary>
        /// GetSpace returns this fallback step when the smallest gap it measures comes out as zero.
        /// </summary>
        private const int ElementSpacing = 10;
        private const int MinusOne = -1;
        private const int Zero = 0;
        /// <summary>
        /// GetSpace divides each measured horizontal gap by this and each vertical gap by
        /// VerticalSpaceDivisor. So one Increase or Decrease step is a quarter of the smallest
        /// horizontal gap or half of the smallest vertical one.
        /// </summary>
        private const int HorizontalSpaceDivisor = 4;
        private const int VerticalSpaceDivisor = 2;
        private readonly IRibbonComposer _ribbonComposer;
        private readonly IWindowGovernor _windowGovernor;
        private readonly IDisplayEventLog _displayEventLog;
        /// <summary>
        /// Holds the IPMProducts service; ShowSpeakerBuilder is its only user here.
        /// </summary>
        private readonly IPMProducts _addSpeakers;
        private readonly IEventAggregator _events;
        private readonly IFormFactory _formFactory;
        private readonly IStateMachine _stateMachine;
        private readonly IPMSupportOptions _prefsContainer;
        /// <summary>
        /// These four images are frozen in the constructor. SetLocateDeviceImageOn swaps them onto
        /// the Locate button to show its on or off state.
        /// </summary>
        private readonly BitmapImage _locateOnLargeIcon;
        private readonly BitmapImage _locateOnSmallIcon;
        private readonly BitmapImage _locateOffLargeIcon;
        private readonly BitmapImage _locateOffSmallIcon;
        /// <summary>
        /// Selection caches that Handle(SelectionEvent) clears and rebuilds together. They are
        /// readonly and created here, so they are never null and readers only need to look at their
        /// counts.
        /// </summary>
        private readonly List<IDeviceViewModel> _selectedDevices = new List<IDeviceViewModel>();
        private readonly List<IAddressableDevice> _addresssableSelectedDevices = new List<IAddressableDevice>();
        private readonly List<INodeOperations> _selectedNodes = new List<INodeOperations>();
        /// <summary>
        /// Keeps the raw selection, racks included; OpenDevice reads it to find virtual racks.
        /// </summary>
        private readonly List<object> _selectedItems = new List<object>();
        /// <summary>
        /// Holds only alignable collections. Align and Space need at least two of them, and
        /// GetSpace sorts this list in place.
        /// </summary>
        private readonly List<IAlignable<Point>> _selectedGroups = new List<IAlignable<Point>>();

        /// <summary>
        /// Ribbon controls looked up from the composer. Either can be null until the ribbon holds
        /// them, so the code that uses them looks them up again when it finds null.
        /// </summary>
        private ButtonTool _locateControl;
        private MenuTool _deviceToolsControl;
        private readonly IPMVenueItemMediator _pmVenueItemMediater;
        private LegacyScreen _firmwareUpdateForm;
        private readonly INodeEvents _nodeEvents;
        /// <summary>
        /// Captured once so that Dispose detaches the NetworkStateChanged handler from the same
        /// instance it was attached to.
        /// </summary>
        private readonly NodeCollectionManager _ncm;
        protected IRibbonSubItemNotifier _guardMethodChangedNotifier;
        protected IControlPanelFactory _controlPanelFactory;
        #endregion Constants & Data Members

        #region Constructors

        public PMToolsRibbonViewModel(
            IRibbonComposer ribbonComposer,
            IWindowGovernor windowGovernor,
            IDisplayEventLog displayEventLog,
            IPMProducts pmProducts,
            IEventAggregator events,
            IFormFactory formFactory,
            IStateMachine stateMachine,
            INodeEvents nodeEvents,
            IPMVenueItemMediator pmVenueItemMediater,
            IRibbonSubItemNotifier ribbonSubItemNotifier,
            IPMSupportOptions prefsContainer,
            IControlPanelFactory controlPanelFactory,
            IActiveDocumentTracker activeDocumentTracker)
        {
            GuardClause.Confirm(nameof(PMDebugRibbonViewModel), ribbonComposer,
                                                                windowGovernor,
                                                                displayEventLog,
                                                                pmProducts,
                                                                events,
                                                                formFactory,
                                                                stateMachine,
                                                                nodeEvents,
                                                                pmVenueItemMediater,
                                                                ribbonSubItemNotifier,
                                                                prefsContainer,
                                                                controlPanelFactory, activeDocumentTracker);

            _ribbonComposer = ribbonComposer;
            _windowGovernor = windowGovernor;
            _displayEventLog = displayEventLog;
            _addSpeakers = pmProducts;
            _events = events;
            _formFactory = formFactory;
            _stateMachine = stateMachine;
            _nodeEvents = nodeEvents;
            _pmVenueItemMediater = pmVenueItemMediater;
            _guardMethodChangedNotifier = ribbonSubItemNotifier;
            _prefsContainer = prefsContainer;
            _controlPanelFactory = controlPanelFactory;


            // The aggregator subscription routes SelectionEvent, session, amplify, file-new and
            // clipboard messages to the Handle overloads below. Each state-machine subscription
            // that follows is matched by an Unsubscribe in Dispose, so add or remove them in both
            // places.
            _events.Subscribe(this);
            _stateMachine.Subscribe(this, PMRootWorkflow.Off);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.Preconfiguring);
            _stateMachine.Subscribe(this, PMRootModeFunctions.ModeFunctionsOff);
            _stateMachine.Subscribe(this, PMOfflineDesign.DesignModeOff);
            _stateMachine.Subscribe(this, PMPreShowWorkflow.NetworkIdle);
            _stateMachine.Subscribe(this, PMOnlineControl.SlotsMovingDevices);
            _stateMachine.Subscribe(this, PMOnlineControl.SlotsMovingChannels);
            _stateMachine.Subscribe(this, PMRootDelayType.NoDelayType);

            _nodeEvents.DeviceStateChanged += _nodeEvents_DeviceStateChanged;

            // Pack URIs load the Locate images from this assembly's resources. Freeze makes each
            // image immutable, so WPF can share it between controls and threads.
            _locateOnLargeIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/LargeIcons/Locate On.png"));
            _locateOnSmallIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/SmallIcons/Locate On.png"));
            _locateOnLargeIcon.Freeze();
            _locateOnSmallIcon.Freeze();
           
            _locateOffLargeIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/LargeIcons/Locate Off.png"));
            _locateOffSmallIcon = new BitmapImage(new Uri("pack://application:,,,/PMShell;component/Resources/SmallIcons/Locate Off.png"));
            _locateOffLargeIcon.Freeze();
            _locateOffSmallIcon.Freeze();

            // The ribbon may not contain these tools yet. A null result here is retried later by
            // IsDeviceToolsButtonEnabled and SetLocateCaptionAndImage.
            _locateControl = GetLocateControl();
            _deviceToolsControl = GetDeviceToolsControl();

            // Instance can be null here. Without it no network-state notifications arrive, and
            // CanShowFirmwareUpdate is then re-raised only on session changes.
            _ncm = NodeCollectionManager.Instance;
            if (_ncm != null)
            {
                _ncm.NetworkStateChanged += NetworkStateChanged;
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// True only when tools are allowed, the design mode is idle, moving devices or drawing a
        /// zone, and at least two alignable groups are selected. A single group has nothing to line
        /// up against.
        /// </summary>
        public bool CanAlign
        {
            get
            {
                return CanEnableToolsTab &&
                       (_stateMachine.IsInMode(PMOfflineDesign.DesignModeIdle) ||
                        _stateMachine.IsInMode(PMOfflineDesign.DesignModeMovingDevices) ||
                        _stateMachine.IsInMode(PMOfflineDesign.DesignModeDrawingZone)) &&
                       _selectedGroups != null && _selectedGroups.Count > 1;
            }
        }

        /// <summary>
        /// Spacing follows the same rule as alignment, so it is built on CanAlign.
        /// </summary>
        public bool CanSpace
        {
            get
            {
                return CanEnableToolsTab && CanAlign;
            }
        }

        /// <summary>
        /// Guard for the AddDevices-tab copy of Readdress HiQnet; it follows the Setup-tab guard
        /// exactly.
        /// </summary>
        public bool CanReaddressHiQnetInAddAmplifierMode
        {
            get
            {
                return CanReaddressHiQnet;
            }
        }

        #endregion Properties

        #region Protected Routines

        /// <summary>
        /// Detaches the node-event and network handlers and every state-machine mode subscription
        /// made in the constructor. After this, those sources no longer call into this instance.
        /// </summary>
        public void Dispose()
        {
            _events.Unsubscribe(this);

            if (_nodeEvents != null)
            {
                _nodeEvents.DeviceStateChanged -= _nodeEvents_DeviceStateChanged;
            }
            
            if (_ncm != null)
            {
                _ncm.NetworkStateChanged -= NetworkStateChanged;
            }
            _stateMachine.Unsubscribe(this, PMRootWorkflow.Off);
            _stateMachine.Unsubscribe(this, PMPreShowWorkflow.Preconfiguring);
            _stateMachine.Unsubscribe(this, PMRootModeFunctions.ModeFunctionsOff);
            _stateMachine.Unsubscribe(this, PMOfflineDesign.DesignModeOff);
            _stateMachine.Unsubscribe(this, PMPreShowWorkflow.NetworkIdle);
            _stateMachine.Unsubscribe(this, PMOnlineControl.SlotsMovingDevices);
            _stateMachine.Unsubscribe(this, PMOnlineControl.SlotsMovingChannels);
            _stateMachine.Unsubscribe(this, PMRootDelayType.NoDelayType);
        }

        #endregion

        #region IStartupDependency

        /// <summary>
        /// Hands this instance to the ribbon composer. Each RibbonComposition attribute below names
        /// the tab, group, tool type, sizing and caption for the method it marks.
        /// </summary>
        public void Start()
        {
            _ribbonComposer.Add(this);
        }

        public void Stop()
        {
        }

        #endregion IStartupDependency

        #region ReferenceTools

        /// <summary>
        /// NetSetter and Event Log both require the NetworkOperation GUI function. IsAccessAllowed
        /// treats a missing session as allowed.
        /// </summary>
        public bool CanShowNetSetter
        {
            get
            {
                return CanEnableToolsTab && IsAccessAllowed(GuiFunctionIndexes.NetworkOperation);
            }
        }

        [RibbonComposition("NetSetter", RibbonTabs.Setup, RibbonGroups.Tools, 10, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "NetSetter")]
        public void ShowNetSetter()
        {
            // Starts the external NetSetter executable from the application's startup folder.
            ProcessStarter.StartProcess(System.Windows.Forms.Application.StartupPath, "HiQnet NetSetter.exe", "HiQnet NetSetter");
        }

        public bool CanShowEventLog
        {
            get
            {
                
                return CanEnableToolsTab && IsAccessAllowed(GuiFunctionIndexes.NetworkOperation);
            }
        }

        [RibbonComposition("Event Log", RibbonTabs.Setup, RibbonGroups.Tools, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Event Log")]
        public void ShowEventLog()
        {
            _displayEventLog.Display(_windowGovernor);
        }
        [RibbonComposition("Firmware Update", RibbonTabs.Setup, RibbonGroups.Tools, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Firmware Update")]
        public void ShowFirmwareUpdate()
        {
            // Returns without showing anything when UserObjectInterop reports no available user
            // resources.
            if (!UserObjectInterop.HaveAvailableUserResources())
            {
                return;
            }
            ShowFirmwareUpdateWithMessage(null);
        }

        /// <summary>
        /// Public entry that also accepts text for the updater's warning dialog. It exits silently
        /// on a server instance or while firmware upgrades are suspended. When the guard fails, it
        /// warns only in OnlineIdle mode and puts additionalMessage in front of the refusal text; a
        /// null message formats as empty.
        /// </summary>
        public void ShowFirmwareUpdateWithMessage(string additionalMessage)
        {
            if (ApplicationState.IsServer || SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.FirmwareUpgrade)) return;
            if (!CanShowFirmwareUpdate)
            {
                if (_stateMachine.IsInMode(Online.OnlineIdle))
                {
                    WPFMessageBoxResult result = WPFMessageBox.Show(TeltaNexApplication.AppName,
                                                                    string.Format("{0} \nCannot proceed to Synchronize Venue as the current User does not have access to perform firmware updates.",
                                                                                  additionalMessage),
                                                                    WPFMessageBoxButtons.OK,
                                                                    WPFMessageBoxImage.Warning);
                }
                return;
            }
            // The factory result must be a LegacyScreen, so any other type or null ends the call.
            // The form is kept in _firmwareUpdateForm and shown modally.
            _firmwareUpdateForm = _formFactory.Create(Tools.FirmwareUpdateGui) as LegacyScreen;
            if (_firmwareUpdateForm == null)
                return;
            _firmwareUpdateForm.TopLevel = true;
            // Extra text reaches the form only when the text is not blank and the form implements
            // IBundleHelper.
            if (!String.IsNullOrWhiteSpace(additionalMessage))
            {
                IBundleHelper bundleHelper = _firmwareUpdateForm as IBundleHelper;
                if (bundleHelper != null)
                {
                    bundleHelper.SetWarningDialogAdditionalText(additionalMessage);
                }
            }
            _firmwareUpdateForm.ShowDialog();
        }

        /// <summary>
        /// Needs both tool access and an active network. NetworkStateChanged re-raises this guard
        /// when the network state changes.
        /// </summary>
        public bool CanShowFirmwareUpdate
        {
            get
            {
                return CanEnableToolsTab && NodeCollectionManager.Instance != null &&
                       NodeCollectionManager.Instance.IsNetworkActive();
            }
        }

        /// <summary>
        /// Enabled only for administrators, or when there is no current user, and only while tools
        /// are allowed.
        /// </summary>
        public bool CanShowAccessControl
        {
            get
            {
                return CanEnableToolsTab && IsCurrentUserAdmin;
            }
        }

        /// <summary>
        /// A missing manager means not admin. A manager with no current user counts as admin, as
        /// does a user whose type is Administrator.
        /// </summary>
        public bool IsCurrentUserAdmin
        {
            get
            {
                PMAccessControlManager accMan = PMAccessControlManager.Instance;
                return accMan != null && (accMan.CurrentUser == null || accMan.CurrentUser.UserType == PMUserType.Administrator);
            }
        }

        [RibbonComposition("Access Control", RibbonTabs.Setup, RibbonGroups.Tools, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Access Control")]
        public void ShowAccessControl()
        {
            // After the modal dialog closes, a SessionChangedMessage is published. This class's
            // own Handle(ISessionChangedMessage) receives it, so every access-based guard
            // re-evaluates against the possibly changed user.
            SetupAccessControl dialog = new SetupAccessControl();
            dialog.ShowDialog();
            if (_events != null)
                _events.Publish(new SessionChangedMessage());
        }

        /// <summary>
        /// Rack Builder and Speaker Builder need nothing beyond tool access.
        /// </summary>
        public bool CanShowRackBuilder
        {
            get
            {
                return CanEnableToolsTab; 
            }
        }

        [RibbonComposition("Rack Builder", RibbonTabs.Setup, RibbonGroups.Tools, 6, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Rack Builder")]
        public void ShowRackBuilder()
        {
            RackBuilder rackBuilder = new RackBuilder();
            // ShowDialog returns bool?, so only an explicit true adds the built rack as a template
            // and marks the document dirty with the RackOrSpeakerBuilder reason.
            var result = rackBuilder.ShowDialog();
            if (result != null && (bool)result)
            {
                var template = new RackTemplate(rackBuilder);
                RackTemplateManager.Instance.Add(template);
                Caretaker.Instance.SetIsDirtyManually(ManualSetDirtyReason.RackOrSpeakerBuilder);
            }
        }

        public bool CanShowSpeakerBuilder
        {
            get
            {
               return CanEnableToolsTab; 
            }
        }

        [RibbonComposition("Speaker Builder", RibbonTabs.Setup, RibbonGroups.Tools, 8, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Speaker Builder")]
        public void ShowSpeakerBuilder()
        {
            Debug.WriteLine("@@@@@@@ ShowSpeakerBuilder @@@@@@@");
            _addSpeakers.CreateGenericSpeaker();
        }
        #endregion ReferenceTools

        #region DeviceTools
        /// <summary>
        /// Menu handler. The enum values listed in the attribute are the menu entries, and the
        /// chosen one arrives as an object; anything that is not a PMDeviceTools value is ignored.
        /// Each refresh entry sends its AmpChannelInfoUtility parameter to the mediator's
        /// circuitable containers, except SpeakerTuningRefresh, which targets the speaker-tuning
        /// containers.
        /// </summary>
        [RibbonComposition("Device Tools", RibbonTabs.Setup, RibbonGroups.Devices, 2, ToolType.Menu, RibbonToolSizingMode.ImageAndTextLarge, "Device Tools", PMDeviceTools.StoreToPreset, PMDeviceTools.LockFrontPanels, PMDeviceTools.UnlockFrontPanels, PMDeviceTools.OutputConfigurationRefresh, PMDeviceTools.RefreshNumberAndTypeOfAmplifiersBridgesAndDSPutput, PMDeviceTools.OutputRefresh, PMDeviceTools.SpeakerTuningRefresh, PMDeviceTools.AmpWake, PMDeviceTools.AmpSleep)]
        public void DeviceTools(object menuItem)
        {
            if (!(menuItem is PMDeviceTools))
                return;

            switch ((PMDeviceTools)menuItem)
            {
                case PMDeviceTools.StoreToPreset:
                    StoreToPresets();
                    break;
                case PMDeviceTools.LockFrontPanels:
                    LockFrontPanels();
                    break;
                case PMDeviceTools.UnlockFrontPanels:
                    UnlockFrontPanels();
                    break;
                case PMDeviceTools.OutputConfigurationRefresh:
                    AmpChannelInfoUtility.SendParameters(_pmVenueItemMediater.CircuitableContainers, AmpChannelInfoUtility.D2_REFRESH);
                    break;
                case PMDeviceTools.RefreshNumberAndTypeOfAmplifiersBridgesAndDSPutput:
                    AmpChannelInfoUtility.SendParameters(_pmVenueItemMediater.CircuitableContainers, AmpChannelInfoUtility.D2_NTB_REFRESH);
                    break;
                case PMDeviceTools.OutputRefresh:
                    AmpChannelInfoUtility.SendParameters(_pmVenueItemMediater.CircuitableContainers, AmpChannelInfoUtility.D2_TEMP_REFRESH);
                    break;
                case PMDeviceTools.SpeakerTuningRefresh:
                    AmpChannelInfoUtility.SendParameters(_pmVenueItemMediater.SpeakerTuningContainers, AmpChannelInfoUtility.D2_SPEAKERTUNING_REFRESH);
                    break;
                // AmpSleep disables the outputs after a prompt (System Sleep), and AmpWake
                // re-enables them, followed by a speaker tuning refresh.
                case PMDeviceTools.AmpSleep:
                    EnableAmplifierSleepMode();
                    break;
                case PMDeviceTools.AmpWake:
                    DisableAmplifierSleepMode();
                    AmpChannelInfoUtility.SendParameters(_pmVenueItemMediater.CircuitableContainers, AmpChannelInfoUtility.D2_SPEAKERTUNING_REFRESH);
                    break;
            }
        }

        /// <summary>
        /// Per-entry guard for the Device Tools menu. It first runs IsDeviceToolsButtonEnabled,
        /// which also enables or disables the whole menu, and then refuses everything while
        /// preconfiguring. Store needs a device that parses presets, Lock needs a device whose
        /// panel is unlocked, and Unlock needs one whose panel is locked. Every other entry needs
        /// just one node device.
        /// </summary>
        public bool CanDeviceTools(PMDeviceTools deviceToolsType)
        {
            if (!IsDeviceToolsButtonEnabled())
            {
                return false;
            }

            if (_stateMachine.IsInMode(PMPreShowWorkflow.Preconfiguring))
            {
                return false;
            }
            
            // Read fresh on every call from the whole venue, not from the current selection.
            List<IVenueDevice> deviceToolsDevices = GetDeviceToolsDevices();

            switch (deviceToolsType)
            {
                case PMDeviceTools.StoreToPreset:
                    return deviceToolsDevices.Any(dev => dev is IPresetParser);
                case PMDeviceTools.LockFrontPanels:
                    return deviceToolsDevices.Any(dev => HasLockFrontPanel(dev, false));
                case PMDeviceTools.UnlockFrontPanels:
                    return deviceToolsDevices.Any(dev => HasLockFrontPanel(dev, true));
                case PMDeviceTools.OutputConfigurationRefresh:
                case PMDeviceTools.OutputRefresh:
                case PMDeviceTools.RefreshNumberAndTypeOfAmplifiersBridgesAndDSPutput:
                case PMDeviceTools.SpeakerTuningRefresh:
                case PMDeviceTools.AmpSleep:
                case PMDeviceTools.AmpWake:
                default:
                    return deviceToolsDevices.Any();
            }
        }

        /// <summary>
        /// Re-queries the menu entry guards only when the menu itself is enabled. The check also
        /// updates the menu's IsEnabled.
        /// </summary>
        private void NotifyDeviceToolsButton()
        {
            if (IsDeviceToolsButtonEnabled()) _guardMethodChangedNotifier.Notify(typeof (PMDeviceTools));
        }

        /// <summary>
        /// Sets the Device Tools menu's IsEnabled to match its answer. It returns false without
        /// touching anything when the menu cannot be found. It returns false and disables the menu
        /// when tools are barred, the mediator or node manager is missing, or no amplified
        /// container exists.
        /// </summary>
        private bool IsDeviceToolsButtonEnabled()
        {
            if (_deviceToolsControl == null)
            {
                _deviceToolsControl = GetDeviceToolsControl();
            }
            if (_deviceToolsControl == null)
                return false;

            if (!CanEnableToolsTab || !IsCanExecuteReady || !_pmVenueItemMediater.HasAmplifiedContainers)
            {
                _deviceToolsControl.IsEnabled = false;
                return false;
            }

            _deviceToolsControl.IsEnabled = true;
            return true;
        }

        /// <summary>
        /// Opens the preset dialog over all venue node devices and disposes the view model once the
        /// modal dialog returns.
        /// </summary>
        private void StoreToPresets()
        {
            List<IVenueDevice> deviceToolsDevices = GetDeviceToolsDevices();
            var viewModel = new DevicePresetDialogViewModel();
            viewModel.Initialize(true);
            viewModel.SetDevices(deviceToolsDevices);
            _windowGovernor.ShowDialog(viewModel);
            viewModel.Dispose();
        }

        /// <summary>
        /// Applies the lock to every venue node device that exposes a front-panel interface. It
        /// then re-queries the menu guards so that Lock and Unlock switch availability.
        /// </summary>
        private void LockFrontPanels()
        {
            List<IVenueDevice> deviceToolsDevices = GetDeviceToolsDevices();
            deviceToolsDevices.ForEach(dev => LockFrontPanel(dev, true));
            _guardMethodChangedNotifier.Notify(typeof(PMDeviceTools));
        }

        private void UnlockFrontPanels()
        {
            List<IVenueDevice> deviceToolsDevices = GetDeviceToolsDevices();
            deviceToolsDevices.ForEach(dev => LockFrontPanel(dev, false));
            _guardMethodChangedNotifier.Notify(typeof(PMDeviceTools));
        }

        /// <summary>
        /// Does nothing for a device that is not a Node or has no front-panel interface.
        /// </summary>
        private void LockFrontPanel(IVenueDevice dev, bool isLocked)
        {
            var node = dev as Node;
            if (node == null)
                return;

            var hasLockFrontPanel = node.LockFrontPanelInterface;
            if (hasLockFrontPanel == null)
                return;

            if (isLocked)
                hasLockFrontPanel.LockFrontPanel();
            else
                hasLockFrontPanel.UnlockFrontPanel();
        }

        /// <summary>
        /// Acts only after the user confirms with Yes: it disables outputs, then sends the
        /// number-and-type refresh to the circuitable containers. Answering No leaves the outputs
        /// as they are.
        /// </summary>
        private void EnableAmplifierSleepMode()
        {
            WPFMessageBoxResult result = WPFMessageBox.Show("System Sleep",
                                                            "System Sleep will disable amplifier outputs.\nDo you want to proceed?",
                                                            WPFMessageBoxButtons.YesNo,
                                                            WPFMessageBoxImage.Information);
            if (result == WPFMessageBoxResult.Yes)
            {
                AmpChannelInfoUtility.SendOutputEnabledParameters(false);
                AmpChannelInfoUtility.SendParameters(_pmVenueItemMediater.CircuitableContainers, 
                                                     AmpChannelInfoUtility.D2_NTB_REFRESH);
            }           
        }

        private void DisableAmplifierSleepMode()
        {
            AmpChannelInfoUtility.SendOutputEnabledParameters(true);
        }
        
        /// <summary>
        /// True when the device has the front-panel interface and its lock state equals isLocked.
        /// For example, isLocked false on an unlocked panel gives true, and that is what enables
        /// Lock.
        /// </summary>
        private bool HasLockFrontPanel(IVenueDevice dev, bool isLocked)
        {
            var node = dev as Node;
            if (node == null)
                return false;

            var hasLockFrontPanel = node.LockFrontPanelInterface;
            if (hasLockFrontPanel == null)
                return false;

            return isLocked == hasLockFrontPanel.FrontPanelIsLocked;
        }

        /// <summary>
        /// Returns every venue device under the root node collection that implements
        /// INodeOperations, whatever is selected. It reads NodeCollectionManager.Instance directly;
        /// CanDeviceTools only gets here after IsDeviceToolsButtonEnabled has confirmed that the
        /// instance exists.
        /// </summary>
        private List<IVenueDevice> GetDeviceToolsDevices()
        {
            return NodeCollectionManager.Instance.RootNodeCollection.AllVenueDevices.Where(device => device is INodeOperations).ToList();
        }

        #endregion DeviceTools

        #region WindowTools

        [RibbonComposition("Open Device", RibbonTabs.Setup, RibbonGroups.Devices, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Open Device")]
        public void OpenDevice()
        {
            if (_selectedItems == null) return;

            // Six or more selected nodes trigger a confirmation first, and answering No cancels
            // the whole open.
            if (_selectedNodes.Count > 5)
            {
                WPFMessageBoxResult result = WPFMessageBox.Show(TeltaNexStrings.APP_NAME, "Opening multiple panels may use a large amount of system memory." + Environment.NewLine + "Do you want to continue?", WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Warning);
                if (WPFMessageBoxResult.No == result)
                    return;
            }

            using(new WaitCursor())
            {
                // Works on a copy, so removing rack members does not change the cached selection.
                var nodes = new List<INodeOperations>(_selectedNodes);
                OpenDefaultContainerPanels(ref nodes);

                foreach(INodeOperations nodeModel in nodes)
                {
                    var node = nodeModel as INode;
                    if (null == node) continue;

                    // Only nodes that are also INode get a panel. DoEvents lets the UI process
                    // pending messages between launches, and the wait cursor stays until the loop
                    // ends.
                    _controlPanelFactory.LaunchDevicePanel(node, false);
                    System.Windows.Forms.Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// A selected, named virtual rack opens its container panel, the one panel of all its
        /// devices; its devices leave the list, so their own panels do not open as well.
        /// </summary>
        private void OpenDefaultContainerPanels(ref List<INodeOperations> nodes)
        {
            foreach (var rack in _selectedItems.OfType<PMVRackViewModel>())
            {
                // An unnamed rack opens no container panel, and its devices keep their own panels.
                if (string.IsNullOrEmpty(rack.Model.Name)) continue;

                rack.VRack.LaunchContainerPanel();
                var rackNodes = rack.Items.OfType<IDeviceViewModel>().Select(d => d.Model).OfType<INodeOperations>().ToList();
                nodes = nodes.Except(rackNodes).ToList();
            }
        }

        /// <summary>
        /// Calls ShowDeviceView on each non-null device; a null or empty list does nothing.
        /// </summary>
        private void OpenDevicePanel(List<IDeviceViewModel> devices)
        {
            if (devices != null && devices.Count > 0)
            {
                foreach (var device in devices)
                {
                    if (device != null)
                    {
                        device.ShowDeviceView();
                    }
                }
            }
        }

        /// <summary>
        /// True only when exactly one item is selected and it is a rack view model with a non-empty
        /// name.
        /// </summary>
        private static bool SelectionIsVRack(List<object> selectedItems)
        {
            bool result = false;
            if (selectedItems != null && selectedItems.Count == 1)
            {
                var vracks = selectedItems[0] as PMVRackViewModel;
                if (vracks != null && !string.IsNullOrEmpty(vracks.Model.Name))
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Needs ready services and tool access. With access control enabled, the user must also be
        /// allowed EditAccessPointProperty. It then needs at least one selected device, no null
        /// entries, no Soundweb view model and no passive speaker.
        /// </summary>
        public bool CanOpenDevice
        {
            get
            {
                if (IsCanExecuteReady && CanEnableToolsTab)
                {
                    var accessManager = PMAccessControlManager.Instance;
                    if (accessManager != null && accessManager.IsAccessControlEnabled &&
                        !PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.EditAccessPointProperty))
                        return false;
                  

                    if (_selectedDevices != null && _selectedDevices.Count > 0 &&
                        !_selectedDevices.Any(device => device == null))
                    {
                        bool hasSoundwebDevices = _selectedDevices.Any(device => device is ISoundwebDeviceViewModel);
                        // Holds true when at least one selected model is passive. The button is
                        // enabled only when this is false, so one passive speaker among several
                        // devices disables it.
                        var areAllNonPassive = _selectedDevices.Any(deviceVM => IsPassiveSpeaker(deviceVM.Model));

                        if (!hasSoundwebDevices && !areAllNonPassive)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Besides answering, this getter updates the Locate button's caption and image from the
        /// selected nodes. It is false when nothing is selected, tools are barred, or no selected
        /// model is addressable. Otherwise it is true only when every addressable model is matched.
        /// </summary>
        public bool CanLocate
        {
            get
            {
                if (_selectedDevices.Count == 0 || !CanEnableToolsTab) return false;

                var nodeDevices = new List<IAddressableDevice>();

                foreach (var vm in _selectedDevices)
                {
                    var nodeDevice = vm.Model as IAddressableDevice;
                    if (nodeDevice != null)
                    {
                        nodeDevices.Add(nodeDevice);
                    }
                }

                if (nodeDevices.Count == 0)
                    return false;

                // Caption cases: if some nodes are locating but not all, the button shows off
                // (Enable Locate); if all are locating it shows on; if none are, it shows off.
                // With no INodeOperations selected, All is true and Any is false, so no branch
                // runs and the button keeps its last look.
                bool isSomeDeviceLocating = _selectedNodes.Any(d => d.IsLocateOn);
                bool isAllDevicesLocating = _selectedNodes.All(d => d.IsLocateOn);

                if (!isAllDevicesLocating && isSomeDeviceLocating)
                {
                    SetLocateCaptionAndImage(false);
                }
                else if (isAllDevicesLocating && isSomeDeviceLocating)
                {
                    SetLocateCaptionAndImage(true);
                }
                else if (!isAllDevicesLocating)
                {
                    SetLocateCaptionAndImage(false);
                }
                return nodeDevices.TrueForAll(d => d.IsMatched);
            }
        }

        /// <summary>
        /// Toggles all selected nodes together. If every node is already locating, all switch off;
        /// otherwise all switch on, so two of three on turns all three on. The control is looked up
        /// again before the caption update, and raising CanLocate makes its getter refresh the
        /// image too.
        /// </summary>
        [RibbonComposition("Locate", RibbonTabs.Setup, RibbonGroups.Tools, 12, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Locate")]
        public void Locate()
        {
            bool allLocating = _selectedNodes.All(node => node.IsLocateOn);
            _selectedNodes.ForEach(node => node.Locate(!allLocating));
            _locateControl = GetLocateControl();
            SetLocateCaptionAndImage(!allLocating);
            NotifyOfPropertyChange(() => CanLocate);
        }

        [RibbonComposition("Readdress HiQnet", RibbonTabs.Setup, RibbonGroups.PMReaddress, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Readdress HiQnet")]
        public void ReaddressHiQnet()
        {
            LaunchDeviceAddresser(false);
        }

        /// <summary>
        /// Needs an allowed mode, ready services and tool access. It also needs at least one
        /// selected device, with none null or passive, and every addressable model must pass
        /// AllowsReaddress for its address.
        /// </summary>
        public bool CanReaddressHiQnet
        {
            get
            {
                if (!IsModeOKToReaddressNodeID || !IsCanExecuteReady || !CanEnableToolsTab)
                    return false;
                if (_selectedDevices.Count <= 0 ||
                    !_selectedDevices.All(deviceVM => deviceVM != null && !IsPassiveSpeaker(deviceVM.Model)))
                {
                    return false;
                }
                return _addresssableSelectedDevices.All(nodeDevice => nodeDevice != null && AllowsReaddress(nodeDevice.Address));
            }
        }

        [RibbonComposition("Readdress HiQnet", RibbonTabs.AddDevices, RibbonGroups.PMReaddress, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Readdress HiQnet")]
        public void ReaddressHiQnetInAddAmplifierMode()
        {
            LaunchDeviceAddresser(false);
        }

        /// <summary>
        /// Readdressing is barred while slots move devices or channels, edit I/O configuration, add
        /// amps or design a PA group, and while a workspace loads.
        /// </summary>
        public bool IsModeOKToReaddressNodeID
        {
            get
            {
                return !(
                             _stateMachine.IsInMode(PMOnlineControl.SlotsMovingDevices) ||
                             _stateMachine.IsInMode(PMOnlineControl.SlotsMovingChannels) ||
                             _stateMachine.IsInMode(PMOnlineControl.SlotsIOConfig) ||
                             _stateMachine.IsInMode(PMOnlineControl.SlotsAddingAmps) ||
                             _stateMachine.IsInMode(PMOnlineControl.SlotsDesigningPAGroup) ||
                             _stateMachine.IsInMode(PMMainWorkflow.WorkspaceLoading)
                         );
            }
        }

        /// <summary>
        /// Per-address check: the device must not be locked, and the address must allow the
        /// node-addresser function. The session must also allow editing system I/O configuration,
        /// and the mode rule must still hold.
        /// </summary>
        private bool AllowsReaddress(UInt16 nodeAddress)
        {
            
            if (NodeCollectionManager.Instance.IsDeviceLocked(nodeAddress) ||
                !CheckPoint.IsAllowedDeviceFunction(nodeAddress, eNmPermissions.EmplaceNodeAddresser) ||
                !CheckPoint.IsAllowedGuiFunction(GuiFunctionIndexes.EditSystemIOConfig) ||
                !IsModeOKToReaddressNodeID)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collects the addresses of the non-passive addressable selections, sorts them and removes
        /// adjacent duplicates. Duplicates occur when a device is selected both directly and
        /// through its collection. ReaddressIP passes true and both HiQnet commands pass false.
        /// </summary>
        private void LaunchDeviceAddresser(bool isIpReaddress)
        {
            List<UInt16> selectedDeviceAddresses = _addresssableSelectedDevices.FindAll(model => !IsPassiveSpeaker(model))
                                                                                .ConvertAll(deviceModel => deviceModel.Address);
            selectedDeviceAddresses.Sort();
            // Example: [5, 3, 5] sorts to [3, 5, 5]. Position 1 equals position 2, so position 1
            // is removed and index steps back to compare that spot again, leaving [3, 5]. Runs of
            // three or more equal addresses also collapse to one.
            for (int index = 0; index < selectedDeviceAddresses.Count - 1; index++)
            {
                if (selectedDeviceAddresses[index].Equals(selectedDeviceAddresses[index + 1]))
                {
                    selectedDeviceAddresses.RemoveAt(index);
                    index--;
                }
            }
            IDeviceAddresser addresser = _formFactory.Create(selectedDeviceAddresses);
            addresser.IsIpReaddress = isIpReaddress;
            addresser.Readdress();
        }

        [RibbonComposition("Readdress IP", RibbonTabs.Setup, RibbonGroups.PMReaddress, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Readdress IP")]
        public void ReaddressIP()
        {
            LaunchDeviceAddresser(true);
        }

        /// <summary>
        /// Adds one rule to the HiQnet guard: every selected node must be online.
        /// </summary>
        public bool CanReaddressIP
        {
            get
            {
                if (!CanEnableToolsTab || !CanReaddressHiQnet) return false;
                return _selectedNodes.All(device => device.Online);
            }
        }

        #endregion WindowTools

        #region Alignment Tools

        public void Separator1()
        {
        }

        /// <summary>
        /// Rechecks CanAlign, so a stale menu cannot move a single group or act outside the allowed
        /// design modes.
        /// </summary>
        [RibbonComposition("Align", RibbonTabs.Setup, RibbonGroups.PMLayout, 0, ToolType.Menu, RibbonToolSizingMode.ImageAndTextLarge, "Align", PMLayoutMenuOptions.AlignLefts, PMLayoutMenuOptions.AlignHorizontalCenters, PMLayoutMenuOptions.AlignRights, PMLayoutMenuOptions.AlignTops, PMLayoutMenuOptions.AlignVerticalCenters, PMLayoutMenuOptions.AlignBottoms)]
        public void Align(PMLayoutMenuOptions alignOption)
        {
            if (!CanAlign)
                return;

            switch (alignOption)
            {
                case PMLayoutMenuOptions.AlignLefts:
                    AlignLeftCommand();
                    break;
                case PMLayoutMenuOptions.AlignHorizontalCenters:
                    AlignHorizontalCenterCommand();
                    break;
                case PMLayoutMenuOptions.AlignRights:
                    AlignRightCommand();
                    break;
                case PMLayoutMenuOptions.AlignTops:
                    AlignTopCommand();
                    break;
                case PMLayoutMenuOptions.AlignVerticalCenters:
                    AlignVerticalCenterCommand();
                    break;
                case PMLayoutMenuOptions.AlignBottoms:
                    AlignBottomCommand();
                    break;
            }
        }

        [RibbonComposition("Space", RibbonTabs.Setup, RibbonGroups.PMLayout, 2, ToolType.Menu, RibbonToolSizingMode.ImageAndTextLarge, "Space", PMLayoutMenuOptions.IncreaseHorizontalSpacing, PMLayoutMenuOptions.DecreaseHorizontalSpacing, PMLayoutMenuOptions.MakeHorizontalSpacingEqual, PMLayoutMenuOptions.RemoveHorizontalSpacing, PMLayoutMenuOptions.IncreaseVerticalSpacing, PMLayoutMenuOptions.DecreaseVerticalSpacing, PMLayoutMenuOptions.MakeVerticalSpacingEqual, PMLayoutMenuOptions.RemoveVerticalSpacing)]
        public void Space(PMLayoutMenuOptions spaceOption)
        {
            if (!CanSpace)
                return;

            switch (spaceOption)
            {
                case PMLayoutMenuOptions.MakeHorizontalSpacingEqual:
                    MakeHorizontalSpacingEqualCommand();
                    break;
                case PMLayoutMenuOptions.IncreaseHorizontalSpacing:
                    IncreaseHorizontalSpacingCommand();
                    break;
                case PMLayoutMenuOptions.DecreaseHorizontalSpacing:
                    DecreaseHorizontalSpacingCommand();
                    break;
                case PMLayoutMenuOptions.RemoveHorizontalSpacing:
                    ConcatenateHorizontalSpacingCommand();
                    break;
                case PMLayoutMenuOptions.IncreaseVerticalSpacing:
                    IncreaseVerticalSpacingCommand();
                    break;
                case PMLayoutMenuOptions.DecreaseVerticalSpacing:
                    DecreaseVerticalSpacingCommand();
                    break;
                case PMLayoutMenuOptions.MakeVerticalSpacingEqual:
                    MakeVerticalSpacingEqualCommand();
                    break;
                case PMLayoutMenuOptions.RemoveVerticalSpacing:
                    ConcatenateVerticalSpacingCommand();
                    break;
            }
        }

        public void AlignToGridCommand()
        {
        }

        /// <summary>
        /// Each Align command hands LayoutHelper the selected groups, an axis, an order and a
        /// selector for the edge to line up. The selector is the left X here, X + Width / 2 for
        /// centres and X + Width for rights; the offsets returned go through Move.
        /// </summary>
        public void AlignLeftCommand()
        {
            Move(LayoutHelper<Point>.MakeAlignmentVectors(_selectedGroups,
                                                          LayoutAxis.Horizontal,
                                                          LayoutOrder.BeginToEnd,
                                                          element => element.Location.X));
        }

        public void AlignHorizontalCenterCommand()
        {
            Move(LayoutHelper<Point>.MakeAlignmentVectors(_selectedGroups,
                                                          LayoutAxis.Horizontal,
                                                          LayoutOrder.BeginToEnd,
                                                          element => element.Location.X + element.Width / 2));
        }

        /// <summary>
        /// Right and bottom alignment pass LayoutOrder.EndToBegin; the other alignments pass
        /// BeginToEnd.
        /// </summary>
        public void AlignRightCommand()
        {
            Move(LayoutHelper<Point>.MakeAlignmentVectors(_selectedGroups,
                                                          LayoutAxis.Horizontal,
                                                          LayoutOrder.EndToBegin,
                                                          element => element.Location.X + element.Width));
        }

        public void AlignTopCommand()
        {
            Move(LayoutHelper<Point>.MakeAlignmentVectors(_selectedGroups,
                                                          LayoutAxis.Vertical,
                                                          LayoutOrder.BeginToEnd,
                                                          element => element.Location.Y));
        }

        public void AlignVerticalCenterCommand()
        {
            Move(LayoutHelper<Point>.MakeAlignmentVectors(_selectedGroups,
                                                          LayoutAxis.Vertical,
                                                          LayoutOrder.BeginToEnd,
                                                          element => element.Location.Y + element.Height / 2));
        }

        public void AlignBottomCommand()
        {
            Move(LayoutHelper<Point>.MakeAlignmentVectors(_selectedGroups,
                                                          LayoutAxis.Vertical,
                                                          LayoutOrder.EndToBegin,
                                                          element => element.Location.Y + element.Height));
        }

        #endregion Alignment Tools

        #region Spacing Tools

        /// <summary>
        /// Both centring commands reuse the centre alignments unchanged.
        /// </summary>
        public void CenterHorizontallyCommand()
        {
            AlignHorizontalCenterCommand();
        }

        public void CenterVerticallyCommand()
        {
            AlignVerticalCenterCommand();
        }

        /// <summary>
        /// The selector measures each gap as the next element's leading edge minus this element's
        /// trailing edge. LayoutHelper builds offsets from those gaps, and they go through Move.
        /// </summary>
        public void MakeHorizontalSpacingEqualCommand()
        {
            Move(LayoutHelper<Point>.MakeEqualSpaceVectors(_selectedGroups,
                                                           LayoutAxis.Horizontal,
                                                           LayoutOrder.BeginToEnd,
                                                           (element, nextElement) => nextElement.Location.X - (element.Location.X + element.Width)));
        }

        public void MakeVerticalSpacingEqualCommand()
        {
            Move(LayoutHelper<Point>.MakeEqualSpaceVectors(_selectedGroups,
                                                           LayoutAxis.Vertical,
                                                           LayoutOrder.BeginToEnd,
                                                           (element, nextElement) => nextElement.Location.Y - (element.Location.Y + element.Height)));
        }

        /// <summary>
        /// The step comes from GetSpace for the axis. Increase measures BeginToEnd and passes the
        /// step as positive; Decrease measures EndToBegin and passes it negated.
        /// </summary>
        public void IncreaseHorizontalSpacingCommand()
        {
            int space = GetSpace(LayoutAxis.Horizontal, LayoutOrder.BeginToEnd);
            Move(LayoutHelper<Point>.MakeSpacingVectors(_selectedGroups,
                                                        LayoutAxis.Horizontal,
                                                        space));
        }

        public void DecreaseHorizontalSpacingCommand()
        {
            int space = GetSpace(LayoutAxis.Horizontal, LayoutOrder.EndToBegin);
            Move(LayoutHelper<Point>.MakeSpacingVectors(_selectedGroups,
                                                        LayoutAxis.Horizontal,
                                                        -space));
        }

        public void IncreaseVerticalSpacingCommand()
        {
            int space = GetSpace(LayoutAxis.Vertical, LayoutOrder.BeginToEnd);
            Move(LayoutHelper<Point>.MakeSpacingVectors(_selectedGroups,
                                                        LayoutAxis.Vertical,
                                                        space));
        }

        public void DecreaseVerticalSpacingCommand()
        {
            int space = GetSpace(LayoutAxis.Vertical, LayoutOrder.EndToBegin);

            Move(LayoutHelper<Point>.MakeSpacingVectors(_selectedGroups,
                                                        LayoutAxis.Vertical,
                                                        -space));
        }

        /// <summary>
        /// Remove-spacing passes only the leading-edge selector to MakeFitSpacingVectors.
        /// </summary>
        public void ConcatenateHorizontalSpacingCommand()
        {
            Move(LayoutHelper<Point>.MakeFitSpacingVectors(_selectedGroups,
                                                           LayoutAxis.Horizontal,
                                                           element => element.Location.X));
        }

        public void ConcatenateVerticalSpacingCommand()
        {
            Move(LayoutHelper<Point>.MakeFitSpacingVectors(_selectedGroups,
                                                           LayoutAxis.Vertical,
                                                           element => element.Location.Y));
        }

        #endregion Spacing Tools

        #region Protected/Private Methods

        /// <summary>
        /// Keeps only entries whose key is a collection view model and converts each offset to a
        /// WPF Vector; other alignables are dropped. The source is a dictionary, so its keys are
        /// already unique and Add cannot meet a duplicate.
        /// </summary>
        public void Move(Dictionary<IAlignable<Point>, TELTANEX.VALRIBEX.Controls.Vector2D> elementDeltas)
        {
            Dictionary<ICollectionViewModel, System.Windows.Vector> elements = new Dictionary<ICollectionViewModel, System.Windows.Vector>();
            foreach (var elementDelta in elementDeltas)
            {
                if (elementDelta.Key is ICollectionViewModel)
                    elements.Add(elementDelta.Key as ICollectionViewModel, new System.Windows.Vector(elementDelta.Value.X, elementDelta.Value.Y));
            }
            MoveElements(elements);
        }

        #endregion Protected/Private Methods

        #region Service Access Helpers

        /// <summary>
        /// Sets the Device Tools menu's enabled state at startup and, when the menu is enabled,
        /// refreshes its entries.
        /// </summary>
        public void Initialize()
        {
            NotifyDeviceToolsButton();
        }

        /// <summary>
        /// A missing session means access is allowed; otherwise the session decides for the given
        /// GUI function.
        /// </summary>
        private bool IsAccessAllowed(GuiFunctionIndexes accessType)
        {
            ISession iSession = AccessControlProvider.Manager.CurrentSessionAccessor;
            return (iSession == null) || iSession.IsAllowedGuiFunction(accessType);
        }

        /// <summary>
        /// A user or session change can alter any access-based guard, so all of them are re-raised
        /// along with the selection-driven ones.
        /// </summary>
        public void Handle(ISessionChangedMessage message)
        {
            NotifyOfPropertyChange(() => CanShowEventLog);
            NotifyOfPropertyChange(() => CanShowFirmwareUpdate);
            NotifyOfPropertyChange(() => CanShowAccessControl);
            NotifyOfPropertyChange(() => CanShowNetSetter);
            NotifyOfPropertyChange(() => CanShowRackBuilder);
            NotifyOfPropertyChange(() => CanShowSpeakerBuilder);
            NotifyOfPropertyChange(() => CanLocate);
            NotifyRibbonItems();
        }

        /// <summary>
        /// Both the mediator and the node manager singleton must exist before any guard relies on
        /// them.
        /// </summary>
        private bool IsCanExecuteReady
        {
            get {  return _pmVenueItemMediater != null && NodeCollectionManager.Instance != null; }
        }

        /// <summary>
        /// A new document re-evaluates the selection-driven guards and the Device Tools menu.
        /// </summary>
        public void Handle(FileNewEvent message)
        {
            NotifyRibbonItems();
        }

        /// <summary>
        /// Device Tools is refreshed only for the Success or Failure states. The Open Device guard
        /// is re-raised for every message, including a null one.
        /// </summary>
        public void Handle(PMAmplifyEvent message)
        {
            if (message != null && (message.State == AmplificationState.Success || message.State == AmplificationState.Failure))
            {
                NotifyDeviceToolsButton();
            }
            NotifyOfPropertyChange(() => CanOpenDevice);
        }

        public void Handle(NotifyClipboardMessages message)
        {
            NotifyDeviceToolsButton();
            NotifyOfPropertyChange(() => CanOpenDevice);
        }
        /// <summary>
        /// Rebuilds all five selection lists from scratch in two passes. Pass one keeps real,
        /// non-blank device view models; for each selected collection it records the collection as
        /// a group when alignable and adds every item inside it as a device. Pass two reads each
        /// device's model and files it as a node, an addressable device, or both.
        /// </summary>
        public void Handle(SelectionEvent message)
        {
            _selectedDevices.Clear();
            _selectedNodes.Clear();
            _selectedItems.Clear();
            _addresssableSelectedDevices.Clear();
            _selectedGroups.Clear();

            // first retrieve all the selected IDeviceViewModels
            _selectedItems.AddRange((object[])message.SelectedItems);
            foreach (object item in _selectedItems)
            {
                var deviceViewModel = item as IDeviceViewModel;
                var collectionViewModel = item as ICollectionViewModel;
                if (deviceViewModel != null && !(deviceViewModel is IBlankDeviceViewModel)) // We don't want _selectedDevices to contain anything but real devices
                {
                    _selectedDevices.Add(deviceViewModel);
                }
                else if (collectionViewModel != null)
                {
                    if (collectionViewModel is IAlignable<System.Windows.Point>)
                    {
                        _selectedGroups.Add(collectionViewModel as IAlignable<System.Windows.Point>);
                    }
                    foreach (var vo in collectionViewModel.Items)
                    {
                        // Every item inside a selected collection must be an IDeviceViewModel, or
                        // this cast throws. A device selected both directly and through its
                        // collection is added twice.
                        var selectedDeviceViewModel = (IDeviceViewModel)vo;
                        _selectedDevices.Add(selectedDeviceViewModel);
                    }
                }
            }

            // from the retrieved IDeviceViewModels, derive the corresponding INodeOperations and store both in the use appropriate collection
            foreach (IDeviceViewModel selectedDeviceViewModel in _selectedDevices)
            {
                var nodeOperationsDevice = selectedDeviceViewModel.Model as INodeOperations;
                var nodeDevice = selectedDeviceViewModel.Model as IAddressableDevice;

                // A model can be a node, an addressable device, both or neither. If it is neither,
                // it appears only in _selectedDevices.
                if (nodeOperationsDevice != null)
                {
                    _selectedNodes.Add(nodeOperationsDevice);
                }

                if (nodeDevice != null)
                {
                    _addresssableSelectedDevices.Add(nodeDevice);
                }
            }

            // CanLocate is raised separately because NotifyRibbonItems leaves it out. Its getter
            // also refreshes the Locate button's look.
            NotifyOfPropertyChange(() => CanLocate);

            NotifyRibbonItems();
        }

        /// <summary>
        /// Shared gate that most guards here include. It is false while a workspace loads or when
        /// the access manager is missing. Otherwise it is true when there is no current user, the
        /// user has no permissions object, or the permissions allow UpdateFirmware.
        /// </summary>
        public bool CanEnableToolsTab
        {
            get
            {
                var accessManager = PMAccessControlManager.Instance;
                return !_stateMachine.IsInMode(PMMainWorkflow.WorkspaceLoading) &&
                       accessManager != null && (accessManager.CurrentUser == null ||
                                                 accessManager.CurrentUser.UserPermissions == null ||
                                                 accessManager.CurrentUser.UserPermissions.IsPermissionAllowed(
                                                     PMAccessFunctions.UpdateFirmware));
            }
        }
        #endregion Service Access Helpers

        /// <summary>
        /// Re-raises the selection-dependent guards and refreshes the Device Tools menu; CanLocate
        /// is left to the callers.
        /// </summary>
        private void NotifyRibbonItems()
        {
            NotifyOfPropertyChange(() => CanOpenDevice);
            NotifyOfPropertyChange(() => CanReaddressHiQnet);
            NotifyOfPropertyChange(() => CanReaddressHiQnetInAddAmplifierMode);
            NotifyOfPropertyChange(() => CanReaddressIP);
            NotifyOfPropertyChange(() => CanAlign);
            NotifyOfPropertyChange(() => CanSpace);
            NotifyDeviceToolsButton();
        }

        /// <summary>
        /// Looks the Locate button up again if needed and returns if it is still missing. While
        /// locating is on, the caption reads "Disable Locate".
        /// </summary>
        private void SetLocateCaptionAndImage(bool isOn)
        {
            if (_locateControl == null)
            {
                _locateControl = GetLocateControl();
            }

            if (_locateControl == null)
            {
                return;
            }

            _locateControl.Caption = isOn ? "Disable Locate" : "Enable Locate";
            SetLocateDeviceImageOn(isOn);
        }

        private void SetLocateDeviceImageOn(bool isOn)
        {
            if (_locateControl == null)
            {
                return;
            }
            if (isOn)
            {
                _locateControl.LargeImage = _locateOnLargeIcon;
                _locateControl.SmallImage = _locateOnSmallIcon;
            }
            else
            {
                _locateControl.LargeImage = _locateOffLargeIcon;
                _locateControl.SmallImage = _locateOffSmallIcon;
            }
        }

        /// <summary>
        /// The on/off flag is not used; the firmware guard re-reads network activity itself.
        /// </summary>
        private void NetworkStateChanged(bool on)
        {
            NotifyOfPropertyChange(() => CanShowFirmwareUpdate);
        }

        /// <summary>
        /// Finds the Locate tool by tab, group and key. A missing control, or one that is not a
        /// ButtonTool, yields null.
        /// </summary>
        private ButtonTool GetLocateControl()
        {
            var ctrl = _ribbonComposer.FindControl(RibbonTabs.Setup, RibbonGroups.Tools, "Locate");
            return ctrl as ButtonTool;
        }

        /// <summary>
        /// Same lookup for the Device Tools menu under the Devices group; anything that is not a
        /// MenuTool yields null.
        /// </summary>
        private MenuTool GetDeviceToolsControl()
        {
            var ctrl = _ribbonComposer.FindControl(RibbonTabs.Setup, RibbonGroups.Devices, "DeviceTools");
            return ctrl as MenuTool ;
        }

        /// <summary>
        /// Address 0 is ignored. Any other device state change re-raises CanLocate, which also
        /// refreshes the Locate button.
        /// </summary>
        private void _nodeEvents_DeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
        {
            if (nodeAddress == 0)
            {
                return;
            }
            NotifyOfPropertyChange(() => CanLocate);
        }

        /// <summary>
        /// A null device or missing product info counts as not passive.
        /// </summary>
        private bool IsPassiveSpeaker(IVenueDevice device)
        {
            if (device == null || device.ProductInfo == null)
            {
                return false;
            }
            return device.ProductInfo.IsPassive;
        }
        
        

        /// <summary>
        /// Sorts the shared group list in place, because selectedGroups refers to _selectedGroups
        /// and not a copy. It then takes the smallest gap between neighbours, divided by the axis
        /// divisor. Example: horizontal BeginToEnd with groups at X 0 width 100, X 140 width 100
        /// and X 300 gives gaps 40 and 60. Divided by 4 these are 10 and 15, so 10 is returned.
        /// </summary>
        private int GetSpace(LayoutAxis axis, LayoutOrder order)
        {
            List<IAlignable<Point>> selectedGroups = _selectedGroups;
            SortElementsUsingAnchorPoints(ref selectedGroups, axis, order);
            
            int space = 0, tempSpace = 0;
            for (int i = 0; i < selectedGroups.Count - 1; i++)
            {
                if (order == LayoutOrder.BeginToEnd)
                {
                    // The cast truncates the gap before integer division, so a horizontal gap of 7
                    // gives 1 and a gap of 3 gives 0. EndToBegin measures from the later
                    // neighbour's far edge back to this element.
                    tempSpace = (axis == LayoutAxis.Horizontal ? (int)(selectedGroups[i + 1].Location.X - (selectedGroups[i].Location.X + selectedGroups[i].Width))/HorizontalSpaceDivisor : (int)(selectedGroups[i + 1].Location.Y - (selectedGroups[i].Location.Y + selectedGroups[i].Height))/VerticalSpaceDivisor);
                }
                else
                {
                    tempSpace = (axis == LayoutAxis.Horizontal ? (int)(selectedGroups[i].Location.X - (selectedGroups[i + 1].Location.X + selectedGroups[i + 1].Width )) / HorizontalSpaceDivisor : (int)(selectedGroups[i].Location.Y - (selectedGroups[i + 1].Location.Y + selectedGroups[i + 1].Height))/VerticalSpaceDivisor);
                }
                // The first gap seeds the minimum. With fewer than two groups the loop never runs
                // and space stays 0, which then becomes ElementSpacing.
                if (i == 0)
                {
                    space = tempSpace;
                }
                else
                    space = (space < tempSpace) ? space : tempSpace;
            }
            if (space == Zero)
            {
                space = ElementSpacing;
            }
            // Overlapping or reversed neighbours give negative gaps, and the step is made positive
            // so that the callers' sign alone sets the direction.
            if (space < Zero)
            {
                space *= MinusOne;
            }
            return space;
        }

        /// <summary>
        /// Resolves each collection's Key to a venue item through the mediator. Only items that
        /// implement IMovable are moved, each by its own offset through Placement.MoveElements.
        /// </summary>
        private void MoveElements(Dictionary<ICollectionViewModel, System.Windows.Vector> elementModelOffsets)
        {
            Dictionary<IMovable, System.Windows.Vector> movables = new Dictionary<IMovable, System.Windows.Vector>();
            foreach (var offset in elementModelOffsets)
            {
                var vo = _pmVenueItemMediater.Find(offset.Key.Key);
                IMovable movable = vo as IMovable;
                if (movable != null && vo != null) movables.Add(movable, offset.Value);
            }
            if (movables.Count > 0)
            {
                foreach (var movable in movables)
                {
                    Utilities.Canvases.Placement.MoveElements(movable.Key, movable.Value, 50);
                }
            }
        }

        /// <summary>
        /// Sorts in place with the elements' own Compare for the given axis and order. The list
        /// passed in, the shared group list, stays reordered for every later reader.
        /// </summary>
        private void SortElementsUsingAnchorPoints(ref List<IAlignable<Point>> elements, LayoutAxis axis, LayoutOrder order)
        {
            elements.Sort(
                delegate(IAlignable<Point> element1, IAlignable<Point> element2)
                {
                    return element1.Compare(element2, axis, order, true);
                });
        }
    }
}
