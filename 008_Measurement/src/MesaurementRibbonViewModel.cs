/*
 * Drives the measurement ribbon. Its buttons switch the state machine's measurement view, open the
 * connection and settings dialogs, or leave the workflow. It also turns replies from the remote
 * measurement endpoint into model updates, graph data and typed events. Incoming MsrmtMsgReceived
 * replies are routed by command ID. A group-names reply creates groups and requests each group's
 * status, which adds channels and requests each channel's status, which fills in channel details.
 * The settings model's AppEndPoint and StoredAppEndPoint are shared by Disconnect,
 * ExitMeasurementShow, the abrupt-close handler and the discovery handler: exiting stores the live
 * endpoint, re-entering Measurement broadcasts for it, and discovery reconnects when the same
 * endpoint answers. The constructor subscribes to the event aggregator and the state machine, and
 * Start must run to register the ribbon tools with the composer.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Measurement.Messages;
using Foundation.Interfaces.PMComponents;
using Infragistics.Windows.Ribbon;
using TELTANEX.VALRIBEX.Controls;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Utilities;
using SAPICommands = Foundation.SAPI_CMDS;

namespace Measurement
{
    /// <summary>
    /// Receives two kinds of notification: aggregator messages through the IHandle&lt;&gt;
    /// interfaces, and state-machine mode entries through IHandleModeChanged for the modes
    /// subscribed in the constructor.
    /// </summary>
    public class MesaurementRibbonViewModel : IMesaurementRibbonViewModel, IHandleModeChanged<IModeEnteredMessage>, IHandle<MsrmtMsgReceived>, IHandle<ClearMsrmtGraph>, IHandle<PMMsrmtConnectionStatusMsg>, IHandle<MsrmtConnectionAbruptlyClosed>, IHandle<PMSmaartAppDiscovered>
    {
        private const float FreqBelowMagThreshold = 999999F;
        private const string CONNECTED_STATUS = "Connected";
        private const string DISCONNECTED_STATUS = "Disconnected";
        /// <summary>
        /// Length in milliseconds of one blink cycle of the connection-status button. The keyframes
        /// use half of it as the point where the button goes transparent.
        /// </summary>
        private const short BLINK_ANIMATION_DURATION = 500;

        /// <summary>
        /// Used only to look up the connection-status control. Adding the tools and selecting tabs
        /// go through _composer.
        /// </summary>
        private readonly IRibbonComposer _ribbonComposer;
        private readonly IEventAggregator _events;
        private readonly IStateMachine _stateMachine;
        private readonly IWindowGovernor _windowGoverner;

        private IRibbonComposer _composer;
        private IMeasurementControlPanelViewModel _msrmtControlPanelVM;
        private ISAPIConnectionManager _connectionManager;
        private IMeasurementSettingModel _msrmtSettingsModel;
        private IMeasurementMessageManager _msrmtManager;
        private IMeasurementDisplayViewModel _msrmtDisplayVM;
        private EQTuningPanelViewModel _eqTuningPanelVM;
        private IMeasurementSettingsViewModel _measurementSettingsVM;
        private IMeasurementNetworkSettingsViewModel _measurementNetworkSettingsVM;

        /// <summary>
        /// Looked up lazily by SetConnStatusCaptionAndImage and cached once found. It stays null
        /// while the ribbon has no matching ButtonTool.
        /// </summary>
        private Infragistics.Windows.Ribbon.ButtonTool _connectionStatusControl;
        /// <summary>
        /// The four status icons are frozen in the constructor. Frozen WPF freezables are immutable
        /// and can be shared by every caption update without copying.
        /// </summary>
        private readonly BitmapImage _connStatusOnLargeIcon;
        private readonly BitmapImage _connStatusOnSmallIcon;
        private readonly BitmapImage _connStatusOffLargeIcon;
        private readonly BitmapImage _connStatusOffSmallIcon;

        public MesaurementRibbonViewModel(IRibbonComposer ribbonComposer, IWindowGovernor windowGoverner, IEventAggregator events, IStateMachine stateMachine, IRibbonComposer composer, IMeasurementControlPanelViewModel msrmtControlPanelVM, ISAPIConnectionManager connectionManager,
            IMeasurementSettingModel settingsModel, IMeasurementMessageManager msrmtManager, IMeasurementDisplayViewModel msrmtDisplayVM, IEQTuningPanelViewModel eqTuningPanelVM, IMeasurementSettingsViewModel measurementSettingsVM, IMeasurementNetworkSettingsViewModel measurementNetworkSettingsVM)
        {
            GuardClause.Confirm(nameof(MesaurementRibbonViewModel), ribbonComposer, windowGoverner, events, stateMachine, composer, msrmtControlPanelVM, connectionManager, settingsModel, msrmtManager, msrmtDisplayVM, eqTuningPanelVM, measurementSettingsVM, measurementNetworkSettingsVM);

            _ribbonComposer = ribbonComposer;
            _events = events;
            _stateMachine = stateMachine;
            _composer = composer;
            _msrmtControlPanelVM = msrmtControlPanelVM;
            _connectionManager = connectionManager;
            _msrmtSettingsModel = settingsModel;
            _msrmtManager = msrmtManager;
            _msrmtDisplayVM = msrmtDisplayVM;
            // The other members dereference _eqTuningPanelVM with no null check, except
            // ExitMeasurementShow. The supplied instance must therefore be an
            // EQTuningPanelViewModel, or the 'as' cast leaves this field null.
            _eqTuningPanelVM = eqTuningPanelVM as EQTuningPanelViewModel;
            _windowGoverner = windowGoverner;
            _measurementSettingsVM = measurementSettingsVM;
            _measurementNetworkSettingsVM = measurementNetworkSettingsVM;
            // Registers the instance for every IHandle<> message type it implements, including the
            // SAPI replies that reach Handle(MsrmtMsgReceived).
            _events.Subscribe(this);

            _connStatusOnLargeIcon = new BitmapImage(new Uri(@"pack://application:,,,/PMShell;component/Resources/LargeIcons/Connected.png"));
            _connStatusOnSmallIcon = new BitmapImage(new Uri(@"pack://application:,,,/PMShell;component/Resources/SmallIcons/Connected.png"));
            _connStatusOnLargeIcon.Freeze();
            _connStatusOnSmallIcon.Freeze();
            _connStatusOffLargeIcon = new BitmapImage(new Uri(@"pack://application:,,,/PMShell;component/Resources/LargeIcons/Disconnected.png"));
            _connStatusOffSmallIcon = new BitmapImage(new Uri(@"pack://application:,,,/PMShell;component/Resources/SmallIcons/Disconnected.png"));
            _connStatusOffLargeIcon.Freeze();
            _connStatusOffSmallIcon.Freeze();
            // These mode subscriptions decide which entries reach Handle(IModeEnteredMessage).
            // Connected and Disconnected refresh the status button, Measurement restores the
            // connection and graph, and Delay and Xfer rebuild offline channel data.
            _stateMachine.Subscribe(this, PMMainWorkflow.Measurement);
            _stateMachine.Subscribe(this, PMMeasurementShow.Delay);
            _stateMachine.Subscribe(this, PMMeasurementShow.Xfer);
            _stateMachine.Subscribe(this, PMMeasurementShow.Spectrum);
            _stateMachine.Subscribe(this, PMMsrmtConnectionStatus.Disconnected);
            _stateMachine.Subscribe(this, PMMsrmtConnectionStatus.Connected);
            // Starts in Disconnected, so the IsInMode(Connected) checks in Disconnect and
            // SetConnStatusCaptionAndImage see a defined state before any echo reply confirms a
            // connection.
            _stateMachine.ChangeMode(PMMsrmtConnectionStatus.Disconnected);
        }

        public void Start()
        {
            // Registers this instance with the ribbon composer. Each RibbonComposition attribute
            // below gives the caption, tab, group, position index, tool type, sizing and label of
            // one button.
            _composer.Add(this);
        }

        public void Stop()
        {
        }

        [RibbonComposition("Spectrum", RibbonTabs.PMMeasurementShow, RibbonGroups.PMMeasurement, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Spectrum")]
        public void ShowSpecRTA()
        {
            // Switching the view mode comes first, then FireSelectionChangedEvent re-runs the
            // manual selection of the currently selected venue group. Each of the three view
            // buttons uses this same order.
            _stateMachine.ChangeMode(PMMeasurementShow.Spectrum);

            FireSelectionChangedEvent();
        }

        [RibbonComposition("Transfer", RibbonTabs.PMMeasurementShow, RibbonGroups.PMMeasurement, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Transfer")]
        public void ShowXferMagnitude()
        {
            _stateMachine.ChangeMode(PMMeasurementShow.Xfer);

            FireSelectionChangedEvent();
        }

        [RibbonComposition("Delay", RibbonTabs.PMMeasurementShow, RibbonGroups.PMMeasurement, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Delay")]
        public void ShowDelay()
        {
            _stateMachine.ChangeMode(PMMeasurementShow.Delay);

            FireSelectionChangedEvent();
        }

        [RibbonComposition("Connect", RibbonTabs.PMMeasurementShow, RibbonGroups.PMMeasurementConnectionSettings, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Connect")]
        public void Connect()
        {
            // Opens the network settings dialog. Connecting happens from that dialog, not here.
            _windowGoverner.ShowDialog(_measurementNetworkSettingsVM);
        }

        [RibbonComposition("Disconnected", RibbonTabs.PMMeasurementShow, RibbonGroups.PMMeasurementConnectionSettings, 2, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Disconnected")]
        public void ConnectionStatus()
        {
        }

        [RibbonComposition("Disconnect", RibbonTabs.PMMeasurementShow, RibbonGroups.PMMeasurementConnectionSettings, 4, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Disconnect")]
        public void Disconnect()
        {
            // Does nothing unless the state machine is in Connected. The mode itself is not
            // changed here, so callers that need Disconnected, such as the abrupt-close handler,
            // set it themselves.
            if (_stateMachine.IsInMode(PMMsrmtConnectionStatus.Connected))
            {
                _msrmtManager.DisconnectSmaart();
                // An endpoint of address 0, port 0 is what ExitMeasurementShow treats as "no
                // endpoint". Clearing StoredAppEndPoint stops TrySetupConnectionWithStored from
                // broadcasting and stops the discovery handler from reconnecting automatically.
                _msrmtSettingsModel.AppEndPoint = new System.Net.IPEndPoint(0, 0);
                _msrmtSettingsModel.StoredAppEndPoint = null;
                _msrmtControlPanelVM.ResetButtons();
                _msrmtControlPanelVM.ClearAllTraces();
                _msrmtControlPanelVM.ClearChannels();
            }
        }

        [RibbonComposition("Settings", RibbonTabs.PMMeasurementShow, RibbonGroups.PMMeasurementConnectionSettings, 6, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Settings")]
        public void ShowMeasurementSettings()
        {
            _windowGoverner.ShowDialog(_measurementSettingsVM);
        }

        [RibbonComposition("Exit Measurement", RibbonTabs.PMMeasurementShow, RibbonGroups.PMMeasurementNone, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Exit Measurement")]
        public void ExitMeasurementShow()
        {
            // Keeps the live endpoint for the next visit unless its address is 0 (never connected,
            // or cleared by Disconnect). On re-entry, TrySetupConnectionWithStored and
            // Handle(PMSmaartAppDiscovered) use the stored value to reconnect.
            if (!_msrmtSettingsModel.AppEndPoint.Address.Equals(new System.Net.IPAddress(0)))
            {
                _msrmtSettingsModel.StoredAppEndPoint = _msrmtSettingsModel.AppEndPoint;
            }

            // Turns off the measurement overlay on the EQ graph. Handle(IModeEnteredMessage) sets
            // it back to true whenever Measurement is entered.
            if (_eqTuningPanelVM.EQGraph != null)
            {
                _eqTuningPanelVM.EQGraph.IsMeasurementGraphNeeded = false;
            }

            var groups = _msrmtManager.MsrmtGroups;
            // Clears the manager's groups and the control panel's channels and buttons, so a later
            // group-names reply rebuilds them from scratch.
            _msrmtManager.ClealAllGroups();
            _msrmtControlPanelVM.ClearChannels();
            _msrmtControlPanelVM.ResetButtons();
            // The order matters: the workflow first goes to pre-show setup, then the Online
            // Control tab is selected, then its setup mode and the RTA default function mode are
            // entered.
            _stateMachine.ChangeMode(PMPreShowWorkflow.Setup);
            _composer.SelectTab(RibbonTabs.OnlineControl);
            _stateMachine.ChangeMode(PMOnlineControl.Setup);
            _stateMachine.ChangeMode(PMModeFunctions.RTADefault);
            // Tells other subscribers to clear their measurement graphs. This class's own
            // ClearMsrmtGraph handler does nothing.
            _events.Publish(new ClearMsrmtGraph());
        }

        public void Handle(IModeEnteredMessage message)
        {
            if (message == null)
            {
                return;
            }

            // Entering either connection mode refreshes the caption, icons and blink of the status
            // button.
            if (message.CallingMode.Equals(PMMsrmtConnectionStatus.Connected) || message.CallingMode.Equals(PMMsrmtConnectionStatus.Disconnected))
            {
                SetConnStatusCaptionAndImage();
            }

            // True only when Measurement is the mode being entered and it is not among ModesLeft.
            // For example, arriving from Online Control gives true, while a message whose
            // ModesLeft already lists Measurement gives false and skips the restore steps.
            var isMsrmtOff = message.CallingMode.Equals(PMMainWorkflow.Measurement) && !message.ModesLeft.Contains(PMMainWorkflow.Measurement);

            if (isMsrmtOff)
            {
                // Restore steps on entering Measurement: broadcast for a stored endpoint, refresh
                // the status button, enter the default measurement function mode, switch to the
                // transfer view, reload the captured traces, then clear StoredTraces so they are
                // not loaded twice.
                TrySetupConnectionWithStored();
                SetConnStatusCaptionAndImage();
                _stateMachine.ChangeMode(PMModeFunctions.MeasurementDefault);
                ShowXferMagnitude();
                _msrmtControlPanelVM.PopulateCaptureTraces(_msrmtSettingsModel.StoredTraces);
                _msrmtSettingsModel.StoredTraces.Clear();
                _eqTuningPanelVM.EQGraph.InvalidateEx();
            }

            if (message.CallingMode.Equals(PMMainWorkflow.Measurement) && _eqTuningPanelVM.EQGraph != null)
            {
                _eqTuningPanelVM.EQGraph.IsMeasurementGraphNeeded = true;
            }

            // Used only when live measurement is off: incoming data is then ignored by
            // UpdateGraph, so switching between Delay and Xfer rebuilds the selected channel's
            // data collection and pushes it to the EQ graph here. Entering Delay from Xfer passes
            // true as the extra argument; entering Xfer from Delay uses the default overload.
            if (_msrmtManager.IsLiveMsrmtOff && _msrmtControlPanelVM.SelectedChannel != null)
            {
                if (message.CallingMode.Equals(PMMeasurementShow.Delay) && message.ModesLeft.Contains(PMMeasurementShow.Xfer))
                {
                    _msrmtControlPanelVM.SelectedChannel.SetDataCollection();
                    _eqTuningPanelVM.EQGraph.SetMeasurementData(_msrmtControlPanelVM.SelectedChannel, true);
                }
                else if (message.CallingMode.Equals(PMMeasurementShow.Xfer) && message.ModesLeft.Contains(PMMeasurementShow.Delay))
                {
                    _msrmtControlPanelVM.SelectedChannel.SetDataCollection();
                    _eqTuningPanelVM.EQGraph.SetMeasurementData(_msrmtControlPanelVM.SelectedChannel);
                }
            }
        }

        public void Handle(MsrmtMsgReceived message)
        {
            // A missing message or a CommandID of -1 is dropped before the cast to SAPI_CMDS.
            if (message?.Message == null || message.Message.CommandID == -1)
            {
                return;
            }

            // Each case casts the payload with 'as' to the interface for that command and hands it
            // to one handler. Command IDs with no case are ignored.
            switch ((SAPICommands)message.Message.CommandID)
            {
                case SAPICommands.EchoService:
                    HandleEchoMsgReply(message.Message as ISAPICmdEcho);
                    break;

                case SAPICommands.GetGroupNames:
                    HandleGetGroupNamesReply(message);
                    break;

                case SAPICommands.GetGroupStatus:
                    HandleGetGroupStatusReply(message);
                    break;

                case SAPICommands.GetCurrentGroup:
                    UpdateActiveGroup(message.Message as ISAPICmdGroupGetCurrent);
                    break;

                case SAPICommands.MeasGetStatus:
                    UpdateChannelStatus(message.Message as ISAPICmdMeasGetStatus);
                    break;

                case SAPICommands.MeasGetData:
                    UpdateGraph(message.Message as ISAPICmdMeasGetData);
                    break;

                case SAPICommands.MeasStart:
                    HandleMeasStartEvent(message.Message as ISAPICmdMeasStart);
                    break;

                case SAPICommands.MeasStop:
                    HandleMeasStopEvent(message.Message as ISAPICmdMeasStop);
                    break;

                case SAPICommands.MeasSetAverage:
                    HandlesSetAverageResponse(message.Message as ISAPICmdAvgSet);
                    break;

                case SAPICommands.MeasFindDelay:
                    HandleSelectedMeasDelayMessage(message.Message as ISAPICmdDelayFind);
                    break;

                case SAPICommands.MeasSetDelay:
                    HandleSetDealyResponseMessage(message.Message as ISAPICmdDelaySet);
                    break;

                case SAPICommands.GeneratorSetLevel:
                    HandleSigGenLevelChange(message.Message as ISAPICmdGeneratorSetLevel);
                    break;

                case SAPICommands.GeneratorStart:
                    HandleSigGenStart(message.Message as ISAPICmdGeneratorStart);
                    break;

                case SAPICommands.GeneratorStop:
                    HandleSigGenStop(message.Message as ISAPICmdGeneratorStop);
                    break;

                case SAPICommands.GeneratorGetStatus:
                    HandleSigGenStatus(message.Message as ISAPICmdGeneratorGetStatus);
                    break;

            }
        }

        public void Handle(ClearMsrmtGraph message) { }

        /// <summary>
        /// Maps the flag onto the two connection modes. Both modes are subscribed, so the change
        /// comes back through Handle(IModeEnteredMessage) and updates the status button.
        /// </summary>
        public void Handle(PMMsrmtConnectionStatusMsg message)
        {
            if (message.IsConnected)
            {
                _stateMachine.ChangeMode(PMMsrmtConnectionStatus.Connected);
            }
            else
            {
                _stateMachine.ChangeMode(PMMsrmtConnectionStatus.Disconnected);
            }
        }

        public void Handle(MsrmtConnectionAbruptlyClosed message)
        {
            // The endpoint is copied first because Disconnect overwrites AppEndPoint with address
            // 0 when the state is still Connected.
            var temp = _msrmtSettingsModel.AppEndPoint;

            Disconnect();
            // Forces Disconnected whether or not Disconnect acted, so the ribbon status matches
            // the lost connection.
            _stateMachine.ChangeMode(PMMsrmtConnectionStatus.Disconnected);

            if (temp != null)
            {
                // Restores the previous endpoint and marks the network settings as dirty, so the
                // user can retry with the same address before the information box is shown.
                _msrmtSettingsModel.AppEndPoint = temp;
                _measurementNetworkSettingsVM.SetForcedIsDirty();

                WPFMessageBox.Show("Smaart connection", "Smaart connection is lost." + Environment.NewLine + " Please try again" + Environment.NewLine, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
            }
        }

        public void Handle(PMSmaartAppDiscovered message)
        {
            // Reconnects only when the discovered endpoint equals the one stored on exit. Any
            // other discovery, or a reply when nothing is stored, is ignored.
            if (message != null && message.SmaartAPI != null && _msrmtSettingsModel.StoredAppEndPoint != null && _msrmtSettingsModel.StoredAppEndPoint.Equals(message.SmaartAPI))
            {
                _msrmtSettingsModel.AppEndPoint = _msrmtSettingsModel.StoredAppEndPoint;
                // Clearing the stored endpoint and stopping the broadcast listener keep a second
                // reply from the same peer from reconnecting again.
                _msrmtSettingsModel.StoredAppEndPoint = null;
                _connectionManager.StopBroadcastResponseListener();

                if (_connectionManager.IsSmaartConnectionActive)
                {
                    // Any existing connection is dropped before ConnectAndStartCommunication, so
                    // only one session is open.
                    _msrmtManager.DisconnectSmaart();
                }

                var connected = _msrmtManager.ConnectAndStartCommunication();

                if (connected)
                {
                    // Default data is requested only after a successful connect; otherwise the
                    // manager shows its failure dialog.
                    _msrmtManager.GetSmaartDefualtData();
                }
                else
                {
                    _msrmtManager.ShowConnectionFailedDialog();
                }
            }
        }

        private Infragistics.Windows.Ribbon.ButtonTool GetConnStatusControl()
        {
            // Returns null when no control with that name exists in the given tab and group, or
            // when the control found is not a ButtonTool.
            return _ribbonComposer.FindControl(RibbonTabs.MeasurementSetup, RibbonGroups.MeasureChannels, "ConnectionStatus") as Infragistics.Windows.Ribbon.ButtonTool;
        }

        private void SetConnStatusCaptionAndImage()
        {
            // Retries the lookup on every call while the control is missing, because the ribbon
            // tools may not exist yet at the first mode change. Without a control the method
            // returns without changing anything.
            if (_connectionStatusControl == null)
            {
                _connectionStatusControl = GetConnStatusControl();
            }

            if (_connectionStatusControl == null)
            {
                return;
            }

            // Caption and both icon sizes follow the state machine's current mode, not the message
            // that triggered the call.
            if (_stateMachine.IsInMode(PMMsrmtConnectionStatus.Connected))
            {
                _connectionStatusControl.Caption = CONNECTED_STATUS;
                _connectionStatusControl.LargeImage = _connStatusOnLargeIcon;
                _connectionStatusControl.SmallImage = _connStatusOnSmallIcon;
            }
            else
            {
                _connectionStatusControl.Caption = DISCONNECTED_STATUS;
                _connectionStatusControl.LargeImage = _connStatusOffLargeIcon;
                _connectionStatusControl.SmallImage = _connStatusOffSmallIcon;
            }

            // Create a storyboard to contain the animation.
            Storyboard storyboard = new Storyboard
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(BLINK_ANIMATION_DURATION)),
                RepeatBehavior = new RepeatBehavior(3),
                AutoReverse = true
            };

            // Each status change makes the button blink by animating its Opacity.
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames()
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(BLINK_ANIMATION_DURATION)),
                RepeatBehavior = new RepeatBehavior(3),
                AutoReverse = true,
            };
            // Discrete keyframes jump rather than fade: opacity is 1 from 0 ms and 0 from 250 ms,
            // which is 500 / 2 in integer arithmetic.
            animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0))));
            animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(BLINK_ANIMATION_DURATION / 2))));

            Storyboard.SetTarget(animation, _connectionStatusControl);
            Storyboard.SetTargetProperty(animation, new PropertyPath(UIElement.OpacityProperty));
            storyboard.Children.Add(animation);

            // Start the storyboard.
            storyboard.Begin();
        }

        /// <summary>
        /// An echo reply counts as proof of a working connection only when its OutputMsg equals the
        /// expected fixed text. That publishes the connected status, which in turn sets the
        /// Connected mode.
        /// </summary>
        private void HandleEchoMsgReply(ISAPICmdEcho message)
        {
            if (message.OutputMsg == "test:test")
            {
                _events.Publish(new PMMsrmtConnectionStatusMsg { IsConnected = true });
            }
        }

        /// <summary>
        /// Passes the average reported for a group type on to the manager.
        /// </summary>
        private void HandlesSetAverageResponse(ISAPICmdAvgSet message)
        {
            _msrmtManager.SetAverageVal(message.GroupType, message.AverageVal);
        }

        /// <summary>
        /// The find-delay and set-delay replies are republished as typed events keyed by channel
        /// name, for subscribers that own the delay controls.
        /// </summary>
        private void HandleSelectedMeasDelayMessage(ISAPICmdDelayFind message)
        {
            if (message != null)
            {
                _events.Publish(new MeasurementFindDelayReply { ChannelName = message.MeasNameInput, DelayOutput = message.DelayOutput });
            }
        }

        private void HandleSetDealyResponseMessage(ISAPICmdDelaySet message)
        {
            if (message != null)
            {
                _events.Publish(new MeasurementSetDelayReply { ChannelName = message.MeasNameInput, DelayOutput = message.DelayInOut });
            }
        }

        /// <summary>
        /// The gain from the reply becomes the signal-generator level shown on the control panel.
        /// </summary>
        private void HandleSigGenLevelChange(ISAPICmdGeneratorSetLevel message)
        {
            if (message != null)
            {
                _msrmtControlPanelVM.UpdateSigGenLevel(message.OutputGain);
            }
        }

        private void HandleSigGenStatus(ISAPICmdGeneratorGetStatus message)
        {
            if (message != null)
            {
                _msrmtControlPanelVM.UpdateSigGenStatus(message);
            }
        }

        /// <summary>
        /// A start or stop reply does not change the displayed state directly. It requests the
        /// generator status, whose reply reaches HandleSigGenStatus and updates the control panel.
        /// </summary>
        private void HandleSigGenStart(ISAPICmdGeneratorStart message)
        {
            if (message != null)
            {
                _msrmtManager.RequestSignalGeneratorStatus();
            }
        }

        private void HandleSigGenStop(ISAPICmdGeneratorStop message)
        {
            if (message != null)
            {
                _msrmtManager.RequestSignalGeneratorStatus();
            }
        }

        /// <summary>
        /// A reply without a measurement name is dropped. Otherwise a StartMeasMsgReply or
        /// StopMeasMsgReply carries the name to subscribers.
        /// </summary>
        private void HandleMeasStartEvent(ISAPICmdMeasStart message)
        {
            if (message == null || message.MeasNameOutput == null)
            {
                return;
            }

            _events.Publish(new StartMeasMsgReply { MeasName = message.MeasNameOutput });
        }

        private void HandleMeasStopEvent(ISAPICmdMeasStop message)
        {
            if (message == null || message.MeasNameOutput == null)
            {
                return;
            }

            _events.Publish(new StopMeasMsgReply { MeasName = message.MeasNameOutput });
        }

        private void UpdateGraph(ISAPICmdMeasGetData message) 
        {
            if (message == null || message.MeaDataOutput == null || message.OutputBlocks == null)
            {
                return;
            }

            // Published for every reply that has data and blocks, before the live-off check and
            // the channel filters below, so display subscribers hear about each reply.
            _events.Publish(new UpdateMsrmtDisplayGraph());

            // With live measurement off, incoming data is not applied. Offline data is rebuilt on
            // view switches in Handle(IModeEnteredMessage).
            if (_msrmtManager.IsLiveMsrmtOff)
            {
                return;
            } 

            var md = message.MeaDataOutput;

            if (md == null)
            {
                return;
            }

            var meas_group_name = md.GroupName;
            var meas_channel_name = md.ChannelName;

            // Both the group and channel names are needed to find the target. The group lookup is
            // an exact, case-sensitive name match.
            if (string.IsNullOrWhiteSpace(meas_group_name) || string.IsNullOrWhiteSpace(meas_channel_name))
            {
                return;
            }

            var group = _msrmtManager.MsrmtGroups.FirstOrDefault(d => d.Name.Equals(meas_group_name));

            if (group == null)
            {
                return;
            }

            var channelInfo = group.FindChannelByName(meas_channel_name);

            // Data for a channel that is not playing is discarded.
            if (channelInfo == null || !channelInfo.IsPlaying)
            {
                return;
            }

            var newData = new List<IDataPoint>();
            var cohData = new List<IDataPoint>();
            List<float> freqVals = new List<float>();
            List<float> mag = new List<float>();
            List<float> cohVals = new List<float>();

            // A single MeasurementError block in the reply discards the whole reply.
            if (message.OutputBlocks.Count > 0 && message.OutputBlocks.Any(d => d.DataType == SAPI_DATA_TYPE.MeasurementError))
            {
                return;
            }

            // Blocks are sorted by data type. Frequency and coherence blocks are always collected,
            // but magnitude values come only from blocks whose type equals TransferDataInput, and
            // only when that is XferMagnitude or XferPhase. For any other TransferDataInput, mag
            // stays empty and no points are built.
            foreach (var dp in message.OutputBlocks)
            {
                if (dp.DataType == SAPI_DATA_TYPE.FrequencyArray)
                {
                    freqVals.AddRange(dp.Data);
                }
                if (_msrmtManager.TransferDataInput == SAPI_DATA_TYPE.XferMagnitude || _msrmtManager.TransferDataInput == SAPI_DATA_TYPE.XferPhase)
                {
                    if (_msrmtManager.TransferDataInput == dp.DataType)
                    {
                        mag.AddRange(dp.Data);
                    }
                }
                if (dp.DataType == SAPI_DATA_TYPE.XferCoherence)
                {
                    cohVals.AddRange(dp.Data);
                }
            }

            // Points are built only when the frequency and value lists have the same non-zero
            // length, so X and Y pair up by index.
            if (freqVals.Count == mag.Count && freqVals.Count != 0)
            {
                // Coherence blanking is used only when the coherence list is as long as the
                // frequency list. CoherenceBlanking is a percentage: with 40, the threshold is
                // 0.4, so a bin with coherence 0.35 is marked blanked.
                if (freqVals.Count == cohVals.Count)
                {
                    for (int i = 0; i < freqVals.Count; i++)
                    {
                        var p = new DataPoint();
                        p.X = freqVals[i];
                        p.Y = cohVals[i];
                        if (p.Y < _msrmtSettingsModel.CoherenceBlanking / 100f)
                        { 
                            p.IsBlanked = true;
                        }
                        cohData.Add(p);
                    }
                }
                // When coherence points exist, each magnitude or phase point copies the blank flag
                // of the coherence point at the same index.
                var isBlankEnable = cohData.Count > 0;
                for (int i = 0; i < freqVals.Count; i++)
                {
                    var p = new DataPoint();
                    p.X = freqVals[i];

                    if (isBlankEnable && cohData[i].IsBlanked)
                    {
                        p.IsBlanked = true;
                    }
                    p.Y = mag[i];
                    newData.Add(p);
                }
            }

            // Only the selected channel is updated, and only when its ChannelInfo.Name equals the
            // reply channel's DisplayName and it is playing. Data for other channels stops here.
            if (_msrmtControlPanelVM.SelectedChannel != null
                  && _msrmtControlPanelVM.SelectedChannel.ChannelInfo != null
                  && _msrmtControlPanelVM.SelectedChannel.ChannelInfo.Name.Equals(channelInfo.DisplayName)
                  && _msrmtControlPanelVM.SelectedChannel.IsPlaying)
            {
                // A live transfer reply that is not the averaged output also reports the current
                // average and delay. The average is synced to the manager, and a delay event is
                // published only when the value differs from the channel's.
                if (!message.IsAvgOutput && md is ILiveXferMeasData)
                {
                    var liveXfer = md as ILiveXferMeasData;
                    _msrmtManager.SetAverageVal(channelInfo.GroupType, liveXfer.Avg);
                    if (channelInfo.Delay != liveXfer.Delay)
                    {
                        _events.Publish(new MsrmtSetDelayFromNetwork { ChannelName = channelInfo.DisplayName, DelayOutput = liveXfer.Delay });
                    }
                }

                // The same point list goes to the channel and to the measurement display.
                _msrmtControlPanelVM.SelectedChannel.DataCollection = newData;
                _msrmtDisplayVM.UpdateData(newData);

                // Transfer channels also keep the raw blocks and coherence points, and the EQ
                // graph gets the phase flag and the blanking setting. Other group types pass the
                // selected band instead.
                if (_msrmtControlPanelVM.SelectedChannel.GroupType == SAPI_GROUP_TYPE.XFer)
                {
                    _msrmtControlPanelVM.SelectedChannel.RawData = message.OutputBlocks;
                    _msrmtControlPanelVM.SelectedChannel.CohDataCollection = cohData;
                    _eqTuningPanelVM.EQGraph.SetMeasurementData(_msrmtControlPanelVM.SelectedChannel, _msrmtManager.TransferDataInput == SAPI_DATA_TYPE.XferPhase, _msrmtSettingsModel.IsCohBlankingEnabled);
                }
                else
                {
                    _eqTuningPanelVM.EQGraph.SetMeasurementData(_msrmtControlPanelVM.SelectedChannel, _msrmtControlPanelVM.SelectedBand);
                }
            }
        }

        /// <summary>
        /// Creates one group per returned name, with the group type of the request. Returns true
        /// whenever the name list is present, even when it is empty.
        /// </summary>
        private bool CreateGroupsFromMsgReceived(ISAPICmdGroupGetNames msg)
        {
            if (msg != null && msg.GroupNamesOutput != null)
            {
                foreach (var g in msg.GroupNamesOutput)
                {
                    var newGrp = _msrmtManager.CreateMeasurementGroup(g);
                    newGrp.GroupType = msg.GroupTypeInput;

                    _msrmtManager.AddMeasurementGroup(newGrp);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false without changes when any of the three collections is missing.
        /// </summary>
        private bool UpdateGroupStatus(ISAPICmdGroupGetStatus msg)
        {
            if (msg == null || msg.Channels == null || msg.RunningChannels == null)
            {
                return false;
            }

            foreach (var ch in msg.Channels)
            {
                var newCh = _msrmtManager.CreateMeasurementParam(ch);
                _msrmtManager.AddMeasurementChannel(msg.GroupNameInput, newCh);

                // Running flags are set only for channels of the group that is active for the
                // currently selected measurement type. Channels of other groups are added without
                // a running state.
                var activeGrp = _msrmtManager.SelectedMeasurementType == SAPI_GROUP_TYPE.XFer ? _msrmtManager.ActiveXferGroup : _msrmtManager.ActiveSpecGroup;

                if (activeGrp != null && activeGrp.Name == msg.GroupNameInput)
                {
                    if (msg.RunningChannels.Contains(ch))
                    {
                        _msrmtManager.SetRunningMeasurementChannel(msg.GroupNameInput, ch, true);
                    }
                    else
                    {
                        _msrmtManager.SetRunningMeasurementChannel(msg.GroupNameInput, ch, false);
                    }
                }
            }

            // Published once, after every channel of this group has been added.
            _events.Publish(new MsrmtChannelsPopulated());

            return true;
        }

        /// <summary>
        /// Routes the current group name to the spectrum or transfer slot according to the
        /// requested group type. Any other type returns false.
        /// </summary>
        private bool UpdateActiveGroup(ISAPICmdGroupGetCurrent msg)
        {
            if (msg != null && msg.CurrentGroupNameOutput != null)
            {
                if (msg.GroupTypeInput == SAPI_GROUP_TYPE.Spec)
                {
                    _msrmtManager.UpdateActiveSpecGroup(msg.CurrentGroupNameOutput);
                    return true;
                }
                else if (msg.GroupTypeInput == SAPI_GROUP_TYPE.XFer)
                {
                    _msrmtManager.UpdateActiveXferGroup(msg.CurrentGroupNameOutput);
                    return true;
                }
            }

            return false;
        }

        private void HandleGetGroupNamesReply(MsrmtMsgReceived message)
        {
            var names = message.Message as ISAPICmdGroupGetNames;

            // MeasurementAllGroupsAdded is published only when groups were created. The follow-up
            // requests below run either way.
            if (CreateGroupsFromMsgReceived(names))
            {
                _events.Publish(new MeasurementAllGroupsAdded { GroupType = names.GroupTypeInput, GroupNames = names.GroupNamesOutput });
            }

            // Requests the active group for this type, then each group's status. Those replies
            // come back as GetCurrentGroup and GetGroupStatus and reach UpdateActiveGroup and
            // HandleGetGroupStatusReply.
            _msrmtManager.RequestActiveGroup(names.GroupTypeInput);

            foreach (var group in names.GroupNamesOutput)
            {
                _msrmtManager.RequestGroupStatus(names.GroupTypeInput, group);
            }
        }

        private void HandleGetGroupStatusReply(MsrmtMsgReceived message)
        {
            var sapiMsg = message.Message as ISAPICmdGroupGetStatus;

            // Channels must be added before the group lookup below, because the per-channel
            // requests iterate the group's channels.
            UpdateGroupStatus(sapiMsg);

            var group = _msrmtManager.MsrmtGroups.FirstOrDefault(d => d.Name == sapiMsg.GroupNameInput);

            if (group == null)
            {
                return;
            }

            // Asks for each channel's status with the request that matches the group type. The
            // replies arrive as MeasGetStatus and reach UpdateChannelStatus.
            if (sapiMsg.GroupTypeInput == SAPI_GROUP_TYPE.XFer)
            {
                foreach (var ch in group.Channels)
                {
                    _msrmtManager.RequestXferChannelStatus(group, ch);
                }
            }
            else if (sapiMsg.GroupTypeInput == SAPI_GROUP_TYPE.Spec)
            {
                foreach (var ch in group.Channels)
                {
                    _msrmtManager.RequestSpecChannelStatus(group, ch);
                }
            }
        }

        private void UpdateChannelStatus(ISAPICmdMeasGetStatus message)
        {
            if (message == null)
            {
                return;
            }

            // The reply names the group and channel. It is applied only when both are found in the
            // manager's groups.
            var mgrp = message.MeaStatusOutput.GroupName;

            if (string.IsNullOrWhiteSpace(mgrp))
            {
                return;
            }
            
            var group = _msrmtManager.MsrmtGroups.FirstOrDefault(d => d.Name.Equals(mgrp));

            if (group == null)
            {
                return;
            }

            var channel = group.FindChannelByName(message.MeaStatusOutput.ChannelName);

            if (channel == null)
            {
                return;
            }

            channel.MeasurementType = message.MeaStatusOutput.MeasType;

            // The live and live-transfer status interfaces are checked separately, and each one
            // that the status object implements adds its own fields.
            var liveChCfg = message.MeaStatusOutput as ILiveMeasStatus;

            if (liveChCfg != null)
            {
                channel.SampleRate = liveChCfg.SampleRate;
                channel.FFT = liveChCfg.FFT;
                _msrmtManager.SetAverageVal(channel.GroupType, liveChCfg.Avg);
            }

            var liveXferChCfg = message.MeaStatusOutput as ILiveXferMeasStatus;

            if (liveXferChCfg != null)
            {
                channel.Delay = liveXferChCfg.Delay;
                channel.DelayTrackState = liveXferChCfg.DelayTrackState;

                // The control-panel entry is matched on display name and refreshed, so it shows
                // the new delay and tracking state.
                var existingCh = _msrmtControlPanelVM.Channels.FirstOrDefault(ch => ch.ChannelInfo != null && ch.ChannelInfo.Name == channel.DisplayName);
                if (existingCh != null)
                {
                    existingCh.RefreshProperties();
                }
            }
        }

        private void TrySetupConnectionWithStored()
        {
            // A broadcast goes out only when an endpoint was stored on exit. The answer arrives as
            // PMSmaartAppDiscovered and is matched against that endpoint.
            if (_msrmtSettingsModel.StoredAppEndPoint != null)
            {
                _connectionManager.SendBroadcastMessage();
            }
        }

        private static void FireSelectionChangedEvent()
        {
            // Resolves the grouping toolbox from the IoC container and casts it to its concrete
            // type. Nothing happens when no venue group is selected, and List.Find picks the first
            // selected one.
            var wsViewModel = (GroupingToolboxViewModel)IoC.Get<IGroupingToolboxViewModel>();

            if (wsViewModel != null)
            {
                var selected = wsViewModel.VenueGroups.Find(d => d.IsSelected);
                if (selected != null)
                {
                    wsViewModel.ManualTreeSelectionChange(selected);
                }
            }
        }
    }
}
