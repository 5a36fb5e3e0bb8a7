/*
 * Shows one bandpass control per bandpass of one or more circuits, laid out side by side in a
 * horizontal WPF panel, and keeps those controls in step with state-machine mode changes, node
 * online status, bandpass selection and muting. Initialize or InitializeTestMode must run first:
 * each resolves the shared services, optionally subscribes to the online status of the nodes
 * behind the bandpasses, and then builds the controls through AddBandpassControls. While dragging
 * in the offline design drop mode, the drag-over handlers check the range of controls starting at
 * SelectedIndex and select those bandpasses as a highlight. Drop turns the dragged channels,
 * devices or bandpasses into a speaker-to-rack dictionary and queues DoAssociateBandpass on the
 * dispatcher, which asks before overwriting existing associations and then publishes a
 * PMAmplifyEvent. Dispose detaches the node, drag and bandpass handlers, and impedance readings
 * found while online feed rows of the circuit test report.
 */
using Caliburn.Micro;
using EventLog;
using Foundation;
using Foundation.Enumerations;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Storage.Models;
using Infragistics.Windows.DataPresenter;
using PMComponents.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Utilities;
 
namespace PMComponents
{
    /// <summary>
    /// Holds the bandpass controls for a circuit.
    /// </summary>
    public class BandpassContainer : StackPanel, IDisposable, IHandleModeChanged<IModeChangedMessage>
    {
        /// <summary>
        /// View models in display order: entry i wraps bandpasses[i] from AddBandpassControls, and
        /// its Control is child i of the panel, so SelectedIndex + offset addresses both.
        /// </summary>
        private List<BandpassControlViewModel> _bandpassControls;
        /// <summary>
        /// Circuits shown by this container; many members read only _circuits[0] (and often its
        /// Bandpasses[0] or Bandpasses[SelectedIndex]), so it needs at least one circuit with
        /// bandpasses.
        /// </summary>
        private List<ICircuit> _circuits;
        /// <summary>
        /// Chosen indication view; it drives IsReadOnly and IsMetersShown, and the Impedance value
        /// makes new controls read their indication straight from the SVs.
        /// </summary>
        private CircuitIndications _circuitDisplay;
        private IStateMachine _stateMachine;
        private IEventAggregator _eventAggregator;
        private ISetSpeakerTuningsViewModel _setSpeakerTunings;
        private ISpeakerTuningMediator _speakerTuningMediator;
        /// <summary>
        /// Private backing event for ContainerBandpassChanged, so outside code can subscribe but
        /// only this class can raise it; Bandpass_SelectionChanged raises it once per associated
        /// circuit.
        /// </summary>
        private event BandpassSelectionChangedEvent BandpassChanged;
        /// <summary>
        /// Node addresses whose NodeOnlineStatusChanged this container subscribed to, kept free of
        /// duplicates; only addresses are stored, so each later use looks the node up again by
        /// address.
        /// </summary>
        private List<ushort> _onlineMonitoredNodes;
        /// <summary>
        /// Assigned only by InitializeTestMode; when true it lifts the test-mode clause of
        /// IsReadOnly, so a test-mode container can still be edited.
        /// </summary>
        private bool _isSubModeNotUsedForMuting;

        /// <summary>
        /// Initializes the bandpass container to show either the online, design, or test views of the circuits it contains.
        /// Initialize differs from the InitializeTestMode function below in that it allows you to show a placeholder bandpass. This
        /// Initialize function is used by the circuit meters which always show at least one bandpass.
        /// </summary>
        /// <param name="circuits">The circuits to show bandpass controls for.</param>
        /// <param name="numberOfControls">The number of bandpass controls to show.</param>
        /// <param name="bandpasses">The list of bandpasses to pull bandpass information from. It will show as many bandpass controls as specified in numberOfControls, if the bandpasses list is null, it will show placeholder bandpasses.</param>
        /// <param name="width">The width of the circuit container.</param>
        /// <param name="height">The height of the circuit container.</param>
        /// <param name="circuitDisplay">The type of view to show.</param>
        public void Initialize(List<ICircuit> circuits, int numberOfControls, List<IBandpass> bandpasses,
            double width, double height, CircuitIndications circuitDisplay)
        {
            // Order matters below: _circuits and _circuitDisplay must be set and _stateMachine
            // resolved before AddBandpassControls, because it reads IsReadOnly, which uses all
            // three.
            _circuits = circuits;
            _bandpassControls = new List<BandpassControlViewModel>();
            _circuitDisplay = circuitDisplay;

            // Created here even when offline bandpasses are shown, so Handle, Dispose and
            // Instance_NodeRemoved always have a list to read after Initialize.
            _onlineMonitoredNodes = new List<ushort>();
            _stateMachine = ServiceLocator.Instance.GetService<IStateMachine>();
            // Registers this container with the state machine so that its Handle method receives
            // mode change messages.
            _stateMachine.Subscribe(this, PMOnlineControl.Normal);
            _eventAggregator = ServiceLocator.Instance.GetService<IEventAggregator>();
            _setSpeakerTunings = ServiceLocator.Instance.GetService<ISetSpeakerTuningsViewModel>();
            _speakerTuningMediator = ServiceLocator.Instance.GetService<ISpeakerTuningMediator>();
            this.Orientation = Orientation.Horizontal;
            // These drag handlers are attached only by Initialize and removed in Dispose;
            // InitializeTestMode never attaches them, so test-mode containers do not react to
            // drops.
            this.DragOver += BandpassContainer_DragOver;
            this.Drop += BandpassContainer_Drop;
            this.DragLeave += BandpassContainer_DragLeave;

            //if the preference is that we don't show offline bandpasses, lets find out ahead of time the list that we need to
            //check the online status of... so we can properly show/hide them
            if (!Preferences.ShowOfflineBandpasses)
            {
                // Runs before the controls are built; it may set Visibility right away from the
                // current mode and node status.
                InitializeOnlineOfflineVisibility(circuits);
            }

            // Controls are built last, once every service and the online bookkeeping they depend
            // on are in place.
            AddBandpassControls(numberOfControls, bandpasses, width, height);

            //need to get notified whenever a node gets removed so we can properly unsubscribe if 
            //necessary - FB 76047
            NodeCollectionManager.Instance.NodeRemoved += Instance_NodeRemoved;
        }

        /// <summary>
        /// Drops the online-status subscription of a removed node, but only if this container
        /// subscribed to that address; the address itself stays in _onlineMonitoredNodes, and later
        /// loops skip it when GetNodeByAddress returns null.
        /// </summary>
        private void Instance_NodeRemoved(Node n)
        {
            if (_onlineMonitoredNodes.Contains(n.Address))
            {
                if (n != null)
                {
                    n.NodeOnlineStatusChanged -= BandpassContainer_NodeOnlineStatusChanged;
                }
            }
        }

        /// <summary>
        /// Reverses the subscriptions made by Initialize, AddBandpassControls and
        /// InitializeOnlineOfflineVisibility; removing a delegate that was never added is a no-op
        /// for .NET events, so this works for read-only and test-mode containers too.
        /// </summary>
        public void Dispose()
        {
            NodeCollectionManager.Instance.NodeRemoved -= Instance_NodeRemoved;
            this.DragOver -= BandpassContainer_DragOver;
            this.Drop -= BandpassContainer_Drop;
            this.DragLeave -= BandpassContainer_DragLeave;

            // A null list means neither initializer ran; an empty list means zero controls were
            // requested.
            if (_bandpassControls != null && _bandpassControls.Count > 0)
            {
                foreach (BandpassControlViewModel bandpassControlViewModel in _bandpassControls)
                {
                    bandpassControlViewModel.Dispose();
                    // Bandpass is null for placeholder controls, which were built when
                    // AddBandpassControls got a null bandpass list and so never subscribed.
                    if (bandpassControlViewModel.Bandpass != null)
                    {
                        // Removed for every control, even where IsReadOnly kept
                        // AddBandpassControls from subscribing; that removal then changes nothing.
                        bandpassControlViewModel.Bandpass.BandpassSelectionChanged -= Bandpass_SelectionChanged;
                        bandpassControlViewModel.Bandpass.BandpassMutingChanged -= Bandpass_MutingChanged;
                    }
                }
            }

            if (_onlineMonitoredNodes != null)
            {
                foreach (ushort nodeAddress in _onlineMonitoredNodes)
                {
                    // Nodes are fetched again by address because only addresses were kept; nodes
                    // no longer known come back null and are skipped.
                    Node node = NodeCollectionManager.Instance.GetNodeByAddress(nodeAddress);

                    if (node != null)
                    {
                        node.NodeOnlineStatusChanged -= BandpassContainer_NodeOnlineStatusChanged;
                    }
                }
            }
        }

        /// <summary>
        /// This property is the number of bandpasses in this container.
        /// </summary>
        public int NumberOfBandpasses
        {
            // Valid only after Initialize or InitializeTestMode; before either one
            // _bandpassControls is null.
            get 
            { 
                return _bandpassControls.Count; 
            }
        }

        /// <summary>
        /// Read only indicator.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Read-only for any indication other than Grouping, Metering or None, and also in
                // Test mode unless the sub-mode flag is set or the view is Metering. Example:
                // Impedance gives true from the first clause; Grouping in Test mode with the flag
                // false gives true from the second; Metering in Test mode gives false; None in
                // Test mode with the flag true gives false.
                return ((_circuitDisplay != CircuitIndications.Grouping && _circuitDisplay != CircuitIndications.Metering &&
                    _circuitDisplay != CircuitIndications.None) || (_stateMachine.IsInMode(PMMainWorkflow.Test) && 
                    !_isSubModeNotUsedForMuting && !(_circuitDisplay == CircuitIndications.Metering)));
            }
        }

        /// <summary>
        /// Is the bandpass displaying meter info?
        /// </summary>
        public bool IsMetersShown
        {
            get
            {
                // True for nine indication values, all temperature, fan, power, bandpass-meter or
                // amplifier-gain views; any other value, including None, gives false.
                return _circuitDisplay == CircuitIndications.Temperature || _circuitDisplay == CircuitIndications.Fans ||
                    _circuitDisplay == CircuitIndications.Power || _circuitDisplay == CircuitIndications.Temp_Meters ||
                    _circuitDisplay == CircuitIndications.Fan_Meters || _circuitDisplay == CircuitIndications.Power_Meters ||
                    _circuitDisplay == CircuitIndications.Bandpass_Meters || _circuitDisplay == CircuitIndications.Graph_Bandpass_Meters ||
                    _circuitDisplay == CircuitIndications.AmpGainControl;
            }
        }

        /// <summary>
        /// This attribute is used to determine if the bandpass container's type is a rack bandpass or not, used in
        /// select property trigers.
        /// </summary>
        public bool IsRack
        {
            get
            {
                // Only the first circuit is tested; AddBandpassControls separately needs every
                // circuit to be a RackCircuit before it uses its fixed font size.
                return _circuits[0] is RackCircuit;
            }
        }

        public bool IsPoweredSpeaker
        {
            get
            {
                // Decided by the first bandpass of the first circuit only; the drag-over for
                // bandpass mappings refuses all drops onto a container where this is true.
                return _circuits[0].Bandpasses[0] is PoweredSpeakerBandpass;
            }
        }

        /// <summary>
        /// This attribute is used to invert the stacked on end transform so that when dragging bandpasses who themselves
        /// are associated with amplifier channels, we don't have the drag offset incorrectly put them, because when dragging
        /// we see them in their non-transformed coordinates.. its not how we usually do it, but makes sense in this case,
        /// because in these bandpasses when using the wire indication, we want the bandpasses to reside in the speaker column,
        /// but associated with the amplifier channels higher up in the design.
        /// </summary>
        public Transform ApplyInverseTransform
        {
            get
            {
                // The transform is taken from the array that owns the first bandpass of the first
                // circuit; every bandpass here is assumed to share that array.
                PMArrayModel speakerArray = _circuits[0].Bandpasses[0].ParentContainer as PMArrayModel;
                if (speakerArray != null)
                {
                    // Transform.Inverse is a GeneralTransform, so the as-cast yields null when the
                    // inverse is not a MatrixTransform.
                    return speakerArray.StackedOnEndTransform.Inverse as MatrixTransform;
                }

                // Bandpasses whose parent is not a PMArrayModel, such as rack bandpasses, need no
                // correction.
                return Transform.Identity;
            }
        }

        /// <summary>
        /// Determines the selected index of a bandpass in the container.
        /// </summary>
        public int SelectedIndex { get; set; }
        
        /// <summary>
        /// Handles mode change messages setting the visibility of this container depending on whether or not the container
        /// is associated to an offline node.
        /// </summary>
        /// <param name="msg">The mode change message containing what mode is being entered and left.</param>
        public void Handle(IModeChangedMessage msg)
        {
            // Runs on every mode change: mute state is read again for each control whatever
            // MuteMediator says, unlike at build time, and brushes are redrawn for the new mode.
            foreach (var control in _bandpassControls)
            {
                InitializeControl(control);
                control.UpdateBrushes();
            }

            if (_onlineMonitoredNodes != null)
            {
                foreach (ushort nodeAddress in _onlineMonitoredNodes)
                {
                    Node node = NodeCollectionManager.Instance.GetNodeByAddress(nodeAddress);

                    if (node != null)
                    {
                        // Calls the status handler directly so visibility follows the new mode
                        // even though no node changed; each call overwrites Visibility, so in
                        // modes without the exemption the last node in the list decides.
                        BandpassContainer_NodeOnlineStatusChanged(node);
                    }
                }
            }

            // Only an IModeEnteredMessage carries ModesLeft and CallingMode; any other message
            // ends after the refresh above.
            var message = msg as IModeEnteredMessage;

            if (message != null)
            {
                //leaving online control
                if (message.ModesLeft.Equals(PMOnlineControl.Normal) && !message.CallingMode.Equals(PMOnlineControl.Normal))
                {
                    foreach (var control in _bandpassControls)
                    {
                        // On leaving, the SV flag is turned off and the measured-impedance flag
                        // cleared; on entering below only the SV flag is turned on, so
                        // HasMeasuredImpedance is reset only on the way out.
                        control.SetSVChangedFromModeChange(false);
                        control.HasMeasuredImpedance = false;
                    }
                }

                //entering online control
                if (!message.ModesLeft.Equals(PMOnlineControl.Normal) && message.CallingMode.Equals(PMOnlineControl.Normal))
                {
                    foreach (var control in _bandpassControls)
                    {
                        // The opposite transition: PMOnlineControl.Normal is the mode being
                        // entered and was not the mode left.
                        control.SetSVChangedFromModeChange(true);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the distinct nodes behind every powered-speaker or rack bandpass, subscribes to
        /// their online status, and then applies the visibility rule once for each node.
        /// </summary>
        private void InitializeOnlineOfflineVisibility(IEnumerable<ICircuit> circuits)
        {
            // Recreated here, replacing the list made by Initialize; InitializeTestMode relies on
            // this being the only place its list is made.
            _onlineMonitoredNodes = new List<ushort>();

            foreach (var circuit in circuits)
            {
                foreach (var bandpass in circuit.Bandpasses)
                {
                    PoweredSpeakerBandpass poweredSpeakerBandpass = bandpass as PoweredSpeakerBandpass;
                    RackBandpass rackBandpass = bandpass as RackBandpass;

                    // Powered-speaker bandpasses are tested before rack bandpasses; any other
                    // bandpass kind adds no node and does not affect visibility.
                    if (poweredSpeakerBandpass != (PoweredSpeakerBandpass)null)
                    {
                        Node node = NodeCollectionManager.Instance.GetNodeByKey(
                            poweredSpeakerBandpass.DeviceKey) as Node;
                        // The Contains check keeps one subscription per node when several
                        // bandpasses share a device. Example: two rack bandpasses on the node at
                        // address 5 give one handler and one list entry.
                        if (!_onlineMonitoredNodes.Contains(node.Address))
                        {
                            node.NodeOnlineStatusChanged += BandpassContainer_NodeOnlineStatusChanged;
                            _onlineMonitoredNodes.Add(node.Address);
                        }
                    }
                    else if (rackBandpass != null)
                    {
                        Node node = NodeCollectionManager.Instance.GetNodeByKey(rackBandpass.DeviceKey) as Node;
                        if (!_onlineMonitoredNodes.Contains(node.Address))
                        {
                            node.NodeOnlineStatusChanged += BandpassContainer_NodeOnlineStatusChanged;
                            _onlineMonitoredNodes.Add(node.Address);
                        }
                    }
                }
            }

            // The status event fires only on later changes, so the current state is applied here
            // straight after subscribing.
            foreach (ushort nodeAddress in _onlineMonitoredNodes)
            {
                Node node = NodeCollectionManager.Instance.GetNodeByAddress(nodeAddress);
                if (node != null)
                {
                    BandpassContainer_NodeOnlineStatusChanged(node);
                }
            }
        }

        /// <summary>
        /// Acts only while offline bandpasses are hidden by preference. Example: in
        /// PMPreShowWorkflow.Normal the container is always shown; in any other mode without the
        /// exemption, an offline node collapses it even when other monitored nodes are online.
        /// </summary>
        private void BandpassContainer_NodeOnlineStatusChanged(Node node)
        {
            if (!Preferences.ShowOfflineBandpasses)
            {
                // default(PMOnlineControl) is the enum's zero value, so that mode counts as exempt
                // along with the pre-show normal mode.
                if (_stateMachine.IsInMode(PMPreShowWorkflow.Normal) || _stateMachine.IsInMode(default(PMOnlineControl)))
                {
                    this.Visibility = Visibility.Visible;
                }
                else if (node.Online)
                {
                    this.Visibility = Visibility.Visible;
                }
                else
                {
                    this.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Initializes a bandpass for test mode. Slightly different control Initialize functions are required
        /// due to existing bandpasses vs. mocked up test mode bandpasses.
        /// </summary>
        /// <param name="circuits">The circuits to show bandpass controls for.</param>
        /// <param name="numberOfControls">The number of bandpass controls to show.</param>
        /// <param name="bandpasses">The list of bandpasses to pull bandpass information from. It will show as many bandpass controls as specified in numberOfControls, if the bandpasses list is null, it will show placeholder bandpasses.</param>
        /// <param name="width">The width of the circuit container.</param>
        /// <param name="height">The height of the circuit container.</param>
        public void InitializeTestMode(List<ICircuit> circuits, int numberOfControls, List<IBandpass> bandpasses,
            double width, double height, bool isSubModeNotUsedForMuting = false, CircuitIndications circuitDisplay = CircuitIndications.None)
        {
            // Unlike Initialize this attaches no drag handlers and does not listen for node
            // removal, and _onlineMonitoredNodes stays null unless offline bandpasses are hidden;
            // Handle and Dispose check for that null.
            _circuits = circuits;
            _bandpassControls = new List<BandpassControlViewModel>();
            _circuitDisplay = circuitDisplay;
            _speakerTuningMediator = ServiceLocator.Instance.GetService<ISpeakerTuningMediator>();
            Orientation = Orientation.Horizontal;
            // Must be assigned before AddBandpassControls, which reads IsReadOnly, and this flag
            // is part of it, to decide whether to subscribe to selection and muting.
            _isSubModeNotUsedForMuting = isSubModeNotUsedForMuting;
            // Resolved after the fields above but still before AddBandpassControls, since
            // IsReadOnly calls _stateMachine.IsInMode.
            _stateMachine = ServiceLocator.Instance.GetService<IStateMachine>();
            _eventAggregator = ServiceLocator.Instance.GetService<IEventAggregator>();
            _setSpeakerTunings = ServiceLocator.Instance.GetService<ISetSpeakerTuningsViewModel>();

            if (!Preferences.ShowOfflineBandpasses)
            {
                InitializeOnlineOfflineVisibility(circuits);
            }

            AddBandpassControls(numberOfControls, bandpasses, width, height);
        }

        /// <summary>
        /// Font sizes stay 1 for placeholder controls. With real bandpasses, an all-rack set of
        /// circuits uses a fixed label size of 72 and keeps the impedance size at 1, while any
        /// other mix asks CircuitContainerControl for both sizes from the count, width and
        /// bandpasses.
        /// </summary>
        private void AddBandpassControls(int numberOfControls, List<IBandpass> bandpasses, double width, double height)
        {
            double fontSize = 1;
            double impFontSize = 1;

            if (bandpasses != null)
            {
                //get the size to display the text in based on location and number of bandpasses
                if (_circuits.TrueForAll((c) => { return c is RackCircuit; }))
                {
                    fontSize = 72;
                }
                else
                {
                    fontSize = CircuitContainerControl.SetLabelFontSize(numberOfControls, width, bandpasses);
                    impFontSize = CircuitContainerControl.SetImpedanceLabelFontSize(numberOfControls, width, bandpasses);
                }
            }

            // Each control gets an equal share of the width. Example: width 300 and 4 controls
            // give 75 each. A non-null list must have at least numberOfControls entries, and zero
            // controls skips the loop, so the division never runs.
            for (int i = 0; i < numberOfControls; i++)
            {
                BandpassControlViewModel ctrl = new BandpassControlViewModel(
                    this, bandpasses != null ? bandpasses[i] : null, _circuits[0], width / numberOfControls, height,
                    _stateMachine, _eventAggregator, _setSpeakerTunings);

                // Placeholder controls keep this empty content, since their bandpass is null.
                ctrl.Content = string.Empty;

                if (bandpasses != null)
                {
                    ctrl.Content = bandpasses[i].ToString();
                    ctrl.FontSize = fontSize;
                    ctrl.ImpedanceFontSize = impFontSize;

                    // Read-only containers do not follow selection or muting; Dispose removes
                    // these handlers for every control regardless.
                    if (!IsReadOnly)
                    {
                        bandpasses[i].BandpassSelectionChanged += Bandpass_SelectionChanged;
                        bandpasses[i].BandpassMutingChanged += Bandpass_MutingChanged;
                    }
                }

                // At build time mute state is read only when MuteMediator reports muting in use;
                // Handle reads it again on every later mode change.
                if (MuteMediator.Instance.IsUsedForMuting)
                {
                    InitializeControl(ctrl);
                }

                // Impedance views pull their indication from the SVs as soon as the control is
                // built.
                if (_circuitDisplay == CircuitIndications.Impedance)
                {
                    ctrl.GetIndicationDirectlyFromSVs();
                }

                _bandpassControls.Add(ctrl);
                // The list entry and the visual child are added together, keeping list index and
                // panel position equal, which SelectedIndex-based lookups depend on.
                Children.Add(ctrl.Control);
            }
        }

        /// <summary>
        /// Sets the mute flag only when exactly one circuit is associated with the control's
        /// bandpass; with zero or several matches IsMuted stays unchanged.
        /// </summary>
        private void InitializeControl(BandpassControlViewModel bandpassControl)
        {
            List<ICircuit> circuits = _circuits.FindAll(
                    (circuit) => { return circuit.HasAssociation(bandpassControl.Bandpass); });
            if (circuits.Count == 1)
            {
                foreach (var circuit in circuits)
                {
                    // The bandpass at the control's Index in the matching circuit is read, and its
                    // association is what the mute state is taken from.
                    IBandpass temp = circuit.GetBandpass(bandpassControl.Index).AssociatedBandpass;
                    bandpassControl.IsMuted = GetMuteState(temp);
                }
            }
        }

        /// <summary>
        /// The mute SV is read from whichever side carries channel data: the bandpass itself, or
        /// else its associated bandpass. A null bandpass, or one with neither side carrying channel
        /// data, counts as not muted.
        /// </summary>
        private bool GetMuteState(IBandpass bandpass)
        {
            IChannelData channelData = bandpass as IChannelData;
            if (channelData == null)
            {
                if (bandpass != null)
                {
                    channelData = bandpass.AssociatedBandpass as IChannelData;
                }
                else
                {
                    return false;
                }
            }

            return (channelData == null ? false :
                    GetMuteSv(channelData.DeviceKey, channelData.ChannelNumber));
        }

        private bool GetMuteSv(IVenueElementKey deviceKey, int channel)
        {
            // The Mute monitor parameter for the device channel is read from the amplifier SV
            // table.
            var sv = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel,
                    PMMonitorParameterType.Mute);

            // Muted only when the parameter exists and its value is 1; a missing SV counts as not
            // muted.
            return (sv != null && (byte)sv.Value == 1);
        }

        /// <summary>
        /// Subscribers go straight into the private BandpassChanged event, so the container alone
        /// decides when it fires.
        /// </summary>
        public event BandpassSelectionChangedEvent ContainerBandpassChanged
        {
            add
            {
                BandpassChanged += value;
            }
            remove
            {
                BandpassChanged -= value;
            }
        }

        /// <summary>
        /// Acts only in PMOfflineDesign.Drop mode; in other modes it returns before touching
        /// Effects or Handled.
        /// </summary>
        private void BandpassContainer_DragOver(object sender, DragEventArgs e)
        {
            if (!_stateMachine.IsInMode(PMOfflineDesign.Drop))
            {
                return;
            }
            // Starts from None so that every path which does not explicitly accept leaves a
            // no-drop cursor.
            e.Effects = DragDropEffects.None;

            List<object> dataList = e.Data.GetData(typeof(List<object>)) as List<object>;
            bool areOutputChannelsPresent = false;
            bool areDeviceOutputChannelsPresent = false;
            // Worked out up front but consulted only when none of the three named data formats is
            // present.
            AreChannelsPresent(dataList, out areOutputChannelsPresent, out areDeviceOutputChannelsPresent);

            // Named formats take priority in this fixed order, the same order Drop uses to pick
            // what to associate.
            if (e.Data.GetDataPresent("OutputChannelMapping"))
            {
                HandleDragOverOfOutputChannelMapping(e);
            }
            else if (e.Data.GetDataPresent("DeviceOutputChannelMapping"))
            {
                HandleDragOverOfDeviceOutputChannelMapping(e);
            }
            else if (e.Data.GetDataPresent("BandpassMapping"))
            {
                HandleDragOverOfBandpassMapping(e);
            }
            else if (areOutputChannelsPresent || areDeviceOutputChannelsPresent)
            {
                HandleDragOverChannels(e, dataList, areOutputChannelsPresent, areDeviceOutputChannelsPresent);
            }
        }

        /// <summary>
        /// Turns the untyped drag list into a typed list and reuses the checks for the named
        /// formats; output channels are tried before device signals.
        /// </summary>
        private void HandleDragOverChannels(DragEventArgs e, List<object> dataList, bool areOutputChannelsPresent, bool areDeviceOutputChannelsPresent)
        {
            if (areOutputChannelsPresent)
            {
                List<IDeviceChannelData> outputChannelList = new List<IDeviceChannelData>();
                foreach (var item in dataList)
                {
                    IDeviceChannelData outputData = item as IDeviceChannelData;
                    if (outputData != null)
                    {
                        outputChannelList.Add(outputData);
                    }
                }
                HandleDragOverOfOutputChannelMapping(e, outputChannelList);
            }
            else if (areDeviceOutputChannelsPresent)
            {
                List<AMDeviceSignalData> outputChannelList = new List<AMDeviceSignalData>();
                foreach (var item in dataList)
                {
                    AMDeviceSignalData amDevData = item as AMDeviceSignalData;
                    if (amDevData != null)
                    {
                        outputChannelList.Add(amDevData);
                    }
                }

                HandleDragOverOfDeviceOutputChannelMapping(e, outputChannelList);
            }
        }

        /// <summary>
        /// A flag is true only when the list is non-null, non-empty and every item is of that kind.
        /// Example: a list mixing channel data with any other object sets the output flag false, so
        /// the drag is ignored.
        /// </summary>
        private void AreChannelsPresent(List<object> dataList, out bool areOutputChannelsPresent, out bool areDeviceOutputChannelsPresent)
        {
            areOutputChannelsPresent = dataList != null && dataList.Count > 0 && dataList.All((d) =>
            {
                return d as IDeviceChannelData != null;
            });

            areDeviceOutputChannelsPresent = dataList != null && dataList.Count > 0 && dataList.All((d) =>
            {
                return d as AMDeviceSignalData != null;
            });
        }

        /// <summary>
        /// Unwraps grid rows; rows whose DataItem is not channel data are left out. A missing
        /// payload gives an empty list, which the next overload refuses while still marking the
        /// event handled.
        /// </summary>
        private void HandleDragOverOfOutputChannelMapping(DragEventArgs e)
        {
            List<DataRecord> inputModels = e.Data.GetData("OutputChannelMapping") as List<DataRecord>;
            List<IDeviceChannelData> outputChannelList = new List<IDeviceChannelData>();

            if (inputModels != null)
            {
                foreach (var model in inputModels)
                {
                    IDeviceChannelData outputData = model.DataItem as IDeviceChannelData;
                    if (outputData != null)
                    {
                        outputChannelList.Add(outputData);
                    }
                }
            }

            HandleDragOverOfOutputChannelMapping(e, outputChannelList);
        }

        /// <summary>
        /// Accepts only when the selected slot is not a powered-speaker bandpass, the items fit
        /// from SelectedIndex, there is at least one, and the first passes the generic-speaker
        /// check. Example: SelectedIndex 2 with 3 items needs at least 5 controls.
        /// </summary>
        private void HandleDragOverOfOutputChannelMapping(DragEventArgs e, List<IDeviceChannelData> items)
        {
            if (items != null && !(_circuits[0].Bandpasses[SelectedIndex] is PoweredSpeakerBandpass)
                && SelectedIndex + items.Count <= _bandpassControls.Count && items.Count > 0
                && GenericSpeakerConditionsSatisfied(items[0]))
            {
                bool rackBandpassTypeEqual = true;

                //verify that they can be associated, they can be as long as the types are the same for an dropping onto a
                //speaker, no requirements for dropping onto a rack bandpass as long as the bandpass doesn't already have
                //an equipment device associated
                if (IsRack)
                {
                    rackBandpassTypeEqual = false;
                }
                else
                {
                    // Dropped channel i is matched to speaker bandpass SelectedIndex + i;
                    // compatible types pass, a rack channel of type Fill passes against any type,
                    // and the first mismatch ends the check.
                    for (int i = 0; i < items.Count; i++)
                    {
                        TelnetLog.Assert(items[i] is ChannelData);
                        ChannelData channelData = items[i] as ChannelData;
                        // The owning node must be a Node whose parent is a PMRackModel; the
                        // asserts flag any other case.
                        var node = NodeCollectionManager.Instance.GetNodeByKey(channelData.DeviceKey) as Node;
                        PMRackModel rack = node.Parent as PMRackModel;

                        TelnetLog.Assert(rack != null);

                        var rackBandpass = rack.GetChannelBandpass(channelData.DeviceKey, channelData.ChannelNumber);

                        var speakerBandpass = _circuits[0].Bandpasses[SelectedIndex + i];

                        if (!speakerBandpass.Type.IsCompatible(rackBandpass.Type) &&
                            rackBandpass.Type != BandpassChannelTypes.Fill)
                        {
                            rackBandpassTypeEqual = false;
                            break;
                        }
                    }
                }

                if (rackBandpassTypeEqual)
                {
                    // Selecting exactly the target range is the highlight the user sees; DragLeave
                    // or the drop clears it.
                    var bandpassList = _bandpassControls.GetRange(SelectedIndex, items.Count);

                    foreach (var bandpass in bandpassList)
                    {
                        bandpass.Bandpass.Select();
                    }

                    e.Effects = DragDropEffects.Move;
                }
            }

            // Marked handled on every path, even when refused, so the routed event stops bubbling
            // to parent handlers.
            e.Handled = true;
        }

        /// <summary>
        /// Only a single-record drag is considered; with several records nothing is done here and
        /// the event is not marked handled.
        /// </summary>
        private void HandleDragOverOfDeviceOutputChannelMapping(DragEventArgs e)
        {
            List<DataRecord> inputModels = e.Data.GetData("DeviceOutputChannelMapping") as List<DataRecord>;
            if (inputModels != null && inputModels.Count == 1)
            {
                var list = new List<AMDeviceSignalData>();

                AMDeviceSignalData amDeviceSignal = inputModels[0].DataItem as AMDeviceSignalData;
                if (amDeviceSignal != null)
                {
                    list.Add(amDeviceSignal);
                }

                HandleDragOverOfDeviceOutputChannelMapping(e, list);
            }
        }

        /// <summary>
        /// A whole device maps its channels in order to consecutive slots starting at
        /// SelectedIndex, so the room needed is the node's channel count. Example: a 4-channel node
        /// at SelectedIndex 1 needs at least 5 controls.
        /// </summary>
        private void HandleDragOverOfDeviceOutputChannelMapping(DragEventArgs e, List<AMDeviceSignalData> items)
        {
            if (items != null && items.Count == 1)
            {
                AMDeviceSignalData deviceData = items[0];
                if (deviceData != null)
                {
                    var node = NodeCollectionManager.Instance.GetNodeByKey(deviceData.DeviceKey) as Node;

                    // The node found from the key is used without a null check, so the dragged
                    // device must be known to NodeCollectionManager.
                    if (!(_circuits[0].Bandpasses[SelectedIndex] is PoweredSpeakerBandpass) &&
                        SelectedIndex + node.NumberOfChannels <= _bandpassControls.Count &&
                        GenericSpeakerConditionsSatisfied(node))
                    {
                        List<Channel> channels = node.GetDeviceChannels().ToList();

                        PMRackModel rack = node.Parent as PMRackModel;

                        TelnetLog.Assert(rack != null);

                        bool rackBandpassTypeEqual = true;

                        for (int i = 0; i < channels.Count(); i++)
                        {
                            Channel channel = channels[i];

                            RackBandpass rackBandpass = rack.GetChannelBandpass(node.Key, channel.Number);

                            var speakerBandpass = _circuits[0].Bandpasses[SelectedIndex + i];

                            // Each target slot must hold a SpeakerBandpass, and its type must be
                            // compatible with the channel's rack bandpass unless that rack
                            // bandpass is Fill.
                            if (!(speakerBandpass is SpeakerBandpass) ||
                                ((!speakerBandpass.Type.IsCompatible(rackBandpass.Type) &&
                                rackBandpass.Type != BandpassChannelTypes.Fill)))
                            {
                                rackBandpassTypeEqual = false;
                                break;
                            }
                        }

                        if (rackBandpassTypeEqual)
                        {
                            // The highlighted range is the node's channel count starting from
                            // SelectedIndex.
                            var bandpassList = _bandpassControls.GetRange(SelectedIndex, node.NumberOfChannels);

                            foreach (var bandpass in bandpassList)
                            {
                                bandpass.Bandpass.Select();
                            }

                            e.Effects = DragDropEffects.Move;
                        }
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// The type of the first dragged bandpass sets the direction: rack bandpasses may only go
        /// onto speaker containers and speaker bandpasses only onto rack containers.
        /// </summary>
        private void HandleDragOverOfBandpassMapping(DragEventArgs e)
        {
            List<IBandpass> bandpassList = e.Data.GetData("BandpassMapping") as List<IBandpass>;
            bool incompatiableBandpassTypes = false;

            if (bandpassList != null)
            {
                //we don't allow transfer of a rack bandpass to a rack circuit
                if (((bandpassList[0]) is RackBandpass && IsRack) || ((bandpassList[0]) is SpeakerBandpass && !IsRack) || IsPoweredSpeaker)
                {
                    // Refused pairings return without setting Handled; Effects is already None
                    // from the drag-over handler.
                    return;
                }
            }

            // Same room and generic-speaker checks as for channel drops, counted in dragged
            // bandpasses.
            if (bandpassList != null && !(_circuits[0].Bandpasses[SelectedIndex] is PoweredSpeakerBandpass)
                && SelectedIndex + bandpassList.Count <= _bandpassControls.Count && bandpassList.Count > 0
                && GenericSpeakerConditionsSatisfied(bandpassList[0]))
            {
                bool bandpassesMatch = true;

                for (int i = 0; i < bandpassList.Count; i++)
                {
                    if (bandpassList[i] is RackBandpass)
                    {
                        var rackBandpass = bandpassList[i] as RackBandpass;
                        // Rack bandpass dragged onto a speaker slot: a compatible type or a Fill
                        // rack bandpass lets the next pair be checked.
                        var speakerBandpass = _circuits[0].Bandpasses[SelectedIndex + i];

                        if (speakerBandpass.Type.IsCompatible(rackBandpass.Type) ||
                            rackBandpass.Type == BandpassChannelTypes.Fill)
                        {
                            continue;
                        }

                        bandpassesMatch = false;
                        break;
                    }
                    else
                    {
                        // Speaker bandpass dragged onto a rack container: here speakerBandpass
                        // holds the target slot of this container and rackBandpass holds the
                        // dragged bandpass, despite their names.
                        var speakerBandpass = _circuits[0].Bandpasses[SelectedIndex + i];
                        var rackBandpass = bandpassList[i] as SpeakerBandpass;
                        // Types that clash, with a target that is not Fill, mark the pair
                        // incompatible instead of refusing it outright.
                        if (rackBandpass != (SpeakerBandpass)null && !rackBandpass.Type.IsCompatible(speakerBandpass.Type) &&
                            speakerBandpass.Type != BandpassChannelTypes.Fill)
                        {
                            incompatiableBandpassTypes = true;
                            bandpassesMatch = false;
                            break;
                        }
                    }
                }

                if (bandpassesMatch)
                {
                    List<BandpassControlViewModel> bandpassControlList = _bandpassControls.GetRange(SelectedIndex, bandpassList.Count);

                    foreach (var bandpass in bandpassControlList)
                    {
                        bandpass.Bandpass.Select();
                        // Brushes are redrawn only on this path, so the bandpass-mapping highlight
                        // shows straight away.
                        bandpass.UpdateBrushes();
                    }

                    e.Effects = DragDropEffects.Move;
                }
                else if (!bandpassesMatch)
                {
                    if (incompatiableBandpassTypes)
                    {
                        // Still accepted, because Drop retypes the rack bandpass to the speaker's
                        // type before associating; a mismatch from a rack-to-speaker drag leaves
                        // Effects at None.
                        e.Effects = DragDropEffects.Move;
                    }
                }
            }

            // Marked handled whether or not the drop was accepted, except after the early return
            // above.
            e.Handled = true;
        }

        /// <summary>
        /// Asserts that the grid row wraps ChannelData and checks the amplifier behind its device
        /// key.
        /// </summary>
        private bool GenericSpeakerConditionsSatisfied(DataRecord dataRecord)
        {
            TelnetLog.Assert(dataRecord != null);
            TelnetLog.Assert(dataRecord.DataItem is ChannelData);
            var channelData = dataRecord.DataItem as ChannelData;

            return GenericSpeakerConditionsSatisfied(channelData.DeviceKey);
        }

        /// <summary>
        /// Same check, starting from channel data that is asserted to be ChannelData.
        /// </summary>
        private bool GenericSpeakerConditionsSatisfied(IDeviceChannelData outputChannel)
        {
            TelnetLog.Assert(outputChannel is ChannelData);
            var channelData = outputChannel as ChannelData;

            return GenericSpeakerConditionsSatisfied(channelData.DeviceKey);
        }

        /// <summary>
        /// A dragged bandpass carrying channel data is checked by its own amplifier; otherwise,
        /// when it belongs to a generic speaker, the amplifier behind the target slot of this
        /// container is checked; in every other case the drop is allowed.
        /// </summary>
        private bool GenericSpeakerConditionsSatisfied(IBandpass bandpass)
        {
            var speakerChannelData = bandpass as IChannelData;
            // Evaluated before either branch, so the dragged bandpass must have a ParentContainer.
            var genericSpeaker = bandpass.ParentContainer.IsGenericSpeaker();

            if (speakerChannelData != null)
            {
                return GenericSpeakerConditionsSatisfied(speakerChannelData.DeviceKey);
            }
            else if (genericSpeaker != null)
            {
                var rackChannelData = _circuits[0].Bandpasses[SelectedIndex] as IChannelData;
                if (rackChannelData != null)
                {
                    var rackNode = NodeCollectionManager.Instance.GetNodeByKey(rackChannelData.DeviceKey) as Node;
                    return SpeakerArrayHelpers.DoesAmpliferTypeMatchGenericSpeaker(genericSpeaker as GenericSpeaker, rackNode.ProductName);
                }
            }

            return true;
        }

        /// <summary>
        /// An unknown device key does not block the drop.
        /// </summary>
        private bool GenericSpeakerConditionsSatisfied(IVenueElementKey ampKey)
        {
            var node = NodeCollectionManager.Instance.GetNodeByKey(ampKey) as Node;

            if (node == null)
            {
                return true;
            }

            return GenericSpeakerConditionsSatisfied(node);
        }

        /// <summary>
        /// The generic speaker is found from the first bandpass of the first circuit of this
        /// container; when there is none any amplifier passes, otherwise its product name must
        /// match.
        /// </summary>
        private bool GenericSpeakerConditionsSatisfied(Node amplifier)
        {
            var parentContainer = _circuits[0].Bandpasses[0].ParentContainer;
            var genericSpeaker = parentContainer.IsGenericSpeaker();
            if (genericSpeaker == null)
            {
                return true;
            }

            return SpeakerArrayHelpers.DoesAmpliferTypeMatchGenericSpeaker(genericSpeaker as GenericSpeaker, amplifier.ProductName);
        }

        private void BandpassContainer_Drop(object sender, DragEventArgs e)
        {
            // All four payloads are read at once, and the first non-null one in the same order as
            // DragOver decides what is associated.
            List<DataRecord> outputChannelRecordList = e.Data.GetData("OutputChannelMapping") as List<DataRecord>;
            List<DataRecord> deviceOutputChannelRecordList = e.Data.GetData("DeviceOutputChannelMapping") as List<DataRecord>;
            List<IBandpass> bandpassList = e.Data.GetData("BandpassMapping") as List<IBandpass>;
            List<object> dataList = e.Data.GetData(typeof(List<object>)) as List<object>;

            // Rack models whose channel types get changed below are listed to switch them to
            // custom wiring after a confirmed association, while the old types are kept to put
            // back if the user declines.
            List<IChangeWiringModeToCustom> vRackModels = new List<IChangeWiringModeToCustom>();
            Dictionary<IBandpass, BandpassChannelTypes> rackOldBandpassDict =
                new Dictionary<IBandpass, BandpassChannelTypes>();

            bool areOutputChannelsPresent = false;
            bool areDeviceOutputChannelsPresent = false;
            AreChannelsPresent(dataList, out areOutputChannelsPresent, out areDeviceOutputChannelsPresent);

            // Speaker bandpass to rack bandpass in both directions; Dictionary.Add throws if the
            // same speaker bandpass is added twice.
            Dictionary<IBandpass, IBandpass> associations = new Dictionary<IBandpass, IBandpass>();

            if (outputChannelRecordList != null)
            {
                List<IDeviceChannelData> outputChannelList = new List<IDeviceChannelData>();
                foreach (var model in outputChannelRecordList)
                {
                    IDeviceChannelData outputData = model.DataItem as IDeviceChannelData;
                    if (outputData != null)
                    {
                        outputChannelList.Add(outputData);
                    }
                }
                // Unwrapped rows are paired with controls from SelectedIndex in the order they
                // were dragged.
                HandleOutputChannelDrop(associations, outputChannelList);
            }
            else if (deviceOutputChannelRecordList != null)
            {
                AMDeviceSignalData amDeviceSignal = null;
                // A device drop uses only a single record; otherwise a null signal is passed on
                // and nothing is added.
                if (deviceOutputChannelRecordList.Count == 1)
                {
                    AMDeviceSignalData amData = deviceOutputChannelRecordList[0].DataItem as AMDeviceSignalData;
                    if (amData != null)
                    {
                        amDeviceSignal = amData;
                    }
                }

                HandleDropOfDeviceOutputChannel(associations, amDeviceSignal);
            }
            else if (bandpassList != null)
            {
                for (int i = 0; i < bandpassList.Count; i++)
                {
                    IBandpass speakerBandpass;
                    IBandpass rackBandpass;

                    // The direction is taken from the first dragged bandpass only, for every item
                    // of the loop.
                    if (bandpassList[0] is RackBandpass)
                    {
                        speakerBandpass = _bandpassControls[SelectedIndex + i].Bandpass as SpeakerBandpass;
                        if (speakerBandpass == null)
                        {
                            // This return leaves Drop before the unselect and the dispatcher call,
                            // so nothing is associated and the highlight stays until something
                            // else clears it.
                            return;
                        }
                        rackBandpass = bandpassList[i];
                    }
                    else
                    {
                        speakerBandpass = bandpassList[i];
                        rackBandpass = _circuits[0].Bandpasses[SelectedIndex + i] as RackBandpass;

                        //This can happen when we select a number of speaker bandpasses 
                        //and the drop them onto rack bandpasses that aren't big enough to accompany 
                        //them all. As a result the bandpass counts don't match and 
                        //so we return. 
                        //ANYWAY this shouldn't happen for bandpasses because 
                        //this will crash either way when it goes to access parameters on the amp.
                        if (rackBandpass == null)
                        {
                            // Also returns early, keeping any retyping already done to earlier
                            // rack bandpasses of this drop, since their old types are never
                            // restored.
                            return;
                        }

                        if (speakerBandpass != null && rackBandpass != null &&
                            !(speakerBandpass.Type.IsCompatible(rackBandpass.Type)))
                        {
                            // The rack bandpass is retyped at once to the speaker's type, before
                            // any confirmation; the old type is kept so DoAssociateBandpass can
                            // put it back.
                            rackOldBandpassDict.Add(rackBandpass, rackBandpass.Type);
                            rackBandpass.ChangeBandpassChannel(speakerBandpass.Type);
                            PMRackModel rackModel = rackBandpass.ParentContainer as PMRackModel;
                            // Only containers of type Rack that implement
                            // IChangeWiringModeToCustom are queued for the wiring switch.
                            if (rackModel != null &&
                                rackModel.ContainerType == DeviceContainerType.Rack)
                            {
                                IChangeWiringModeToCustom vRackModel = rackModel as IChangeWiringModeToCustom;
                                if (vRackModel != null)
                                {
                                    vRackModels.Add(vRackModel);
                                }
                            }
                        }
                    }

                    // Key is always the speaker side and value the rack side, whichever way the
                    // drag went.
                    associations.Add(speakerBandpass, rackBandpass);
                }
            }
            else if (areOutputChannelsPresent || areDeviceOutputChannelsPresent)
            {
                // Untyped drag lists reach this branch only when no named format was present.
                HandleDropChannels(dataList, areOutputChannelsPresent, areDeviceOutputChannelsPresent, associations);
            }

            //deselect all of the bandpasses
            Utilities.ServiceLocator.Instance.GetService<IPMVenueViewModel>().UnselectAllBandpasses(true);

            // This change fainted here. After using the drag and drop features,
            // the bandpasses would remain selected (highlighted) until a change was made or mode was changed.
            // By using the GUI dispatch we are putting this at the end of the queue to render.
            var funcToInvoke = new Action(() => DoAssociateBandpass(vRackModels, rackOldBandpassDict, associations));
            // BeginInvoke queues the association behind rendering, so Drop returns first and the
            // overwrite dialog appears after the drop ends; if there is no dispatcher, nothing is
            // associated.
            System.Windows.Application.Current.Dispatcher?.BeginInvoke(funcToInvoke);
        }

        /// <summary>
        /// Runs later on the UI thread: associates after any confirmation, then either switches the
        /// queued rack models to custom wiring or, if the user declined, restores the rack types
        /// changed in Drop.
        /// </summary>
        private void DoAssociateBandpass(List<IChangeWiringModeToCustom> vRackModels, Dictionary<IBandpass, BandpassChannelTypes> rackOldBandpassDict, Dictionary<IBandpass, IBandpass> associations)
        {
            //finally, associate all speaker with rack bandpasses
            bool associate = AssociateBandpasses(associations);
            // Custom wiring is applied only when the user confirmed and at least one rack bandpass
            // was retyped.
            if (associate && vRackModels != null && vRackModels.Count > 0)
            {
                vRackModels.Apply((d) =>
                {
                    d.ChangeOutputWiringModeToCustom();
                });
            }
            else if (!associate && rackOldBandpassDict != null && rackOldBandpassDict.Count > 0)
            {
                foreach (var bandpassMappingPair in rackOldBandpassDict)
                {
                    // Each rack bandpass retyped in Drop gets its old channel type back.
                    bandpassMappingPair.Key?.ChangeBandpassChannel(bandpassMappingPair.Value);
                }
            }

            //set the routing since we've just associated
            if (associations.Count > 0)
            {
                // Published whenever the dictionary has any pair, whether or not the user
                // confirmed the association.
                _eventAggregator.Publish(new PMAmplifyEvent() { State = AmplificationState.Prepare }, null);
            }
        }

        /// <summary>
        /// Typed handling for untyped drag lists: output channels reuse the channel drop, device
        /// signals reuse the device drop.
        /// </summary>
        private void HandleDropChannels(List<object> dataList, bool areOutputChannelsPresent, bool areDeviceOutputChannelsPresent,
            Dictionary<IBandpass, IBandpass> associations)
        {
            if (areOutputChannelsPresent)
            {
                List<IDeviceChannelData> outputChannelList = new List<IDeviceChannelData>();
                foreach (var item in dataList)
                {
                    IDeviceChannelData outputData = item as IDeviceChannelData;
                    if (outputData != null)
                    {
                        outputChannelList.Add(outputData);
                    }
                }
                HandleOutputChannelDrop(associations, outputChannelList);
            }
            else if (areDeviceOutputChannelsPresent)
            {
                AMDeviceSignalData amDevSignal = null;
                // A device drop is handled only for exactly one item; any other count adds
                // nothing.
                if (dataList != null && dataList.Count == 1)
                {
                    AMDeviceSignalData amData = dataList[0] as AMDeviceSignalData;
                    if (amData != null)
                    {
                        amDevSignal = amData;
                    }

                    HandleDropOfDeviceOutputChannel(associations, amDevSignal);
                }
            }
        }

        /// <summary>
        /// Output channels of the device, in ChannelTable order, are paired with consecutive
        /// controls from SelectedIndex. Example: four outputs at SelectedIndex 2 fill controls 2,
        /// 3, 4 and 5. A null signal adds nothing.
        /// </summary>
        private void HandleDropOfDeviceOutputChannel(Dictionary<IBandpass, IBandpass> associations, AMDeviceSignalData deviceData)
        {
            if (deviceData != null)
            {
                var node = NodeCollectionManager.Instance.GetNodeByKey(deviceData.DeviceKey) as Node;
                int index = 0;

                foreach (Channel channel in node.NodeManager.ChannelTable)
                {
                    if (channel.Type == eChannelType.Output)
                    {
                        // The slot index advances before the rack lookup, so a channel whose rack
                        // is not found still uses up a control.
                        IBandpass speakerBandpass = _bandpassControls[SelectedIndex + index++].Bandpass;

                        ChannelData channelData = new ChannelData(node.Key, channel);
                        var outputNode = NodeCollectionManager.Instance.GetNodeByKey(channelData.DeviceKey) as Node;
                        if (outputNode != null)
                        {
                            PMRackModel rack = outputNode.Parent as PMRackModel;
                            if (rack != null)
                            {
                                IBandpass rackBandpass = rack.GetChannelBandpass(channelData.DeviceKey, channelData.ChannelNumber);

                                // Key is the bandpass of the chosen control and value the rack
                                // bandpass of that channel.
                                associations.Add(speakerBandpass, rackBandpass);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item i is paired with control SelectedIndex + i; items that are not ChannelData add
        /// nothing but still take their slot.
        /// </summary>
        private void HandleOutputChannelDrop(Dictionary<IBandpass, IBandpass> associations, List<IDeviceChannelData> outputChannelList)
        {
            for (int i = 0; i < outputChannelList.Count; i++)
            {
                IBandpass speakerBandpass = _bandpassControls[SelectedIndex + i].Bandpass;
                ChannelData channelData = outputChannelList[i] as ChannelData;
                if (channelData != null)
                {
                    var node = NodeCollectionManager.Instance.GetNodeByKey(channelData.DeviceKey) as Node;

                    // The node found from the key is used without a null check, so every dropped
                    // channel must belong to a known node.
                    PMRackModel rack = node.Parent as PMRackModel;

                    if (rack != null)
                    {
                        IBandpass rackBandpass = rack.GetChannelBandpass(channelData.DeviceKey, channelData.ChannelNumber);

                        associations.Add(speakerBandpass, rackBandpass);
                    }
                }
            }
        }

        private void BandpassContainer_DragLeave(object sender, DragEventArgs e)
        {
            //the issue here is that the drag leave event fires calling unselect, 
            //but it doesn't take into account the drop event at the end and that never gets hit,
            //there are 2 solutions that could be done, first, add a region to the toolbox that 
            //accepts drops, and on drag over gets around and says it's legal... or if we wanted to 
            //make this real simple, check that no bandpass container knows there's a drag in progress,
            //then unselect
            if (!_bandpassControls.Any((c) => { return c.IsDragging; }))
            {
                // Does nothing for read-only containers, so their selections stay as they are.
                UnselectBandpasses();
            }
        }

        /// <summary>
        /// Mirrors a selection change onto the associated bandpass and notifies listeners; it is
        /// ignored in online control, in read-only containers and for null bandpasses.
        /// </summary>
        private void Bandpass_SelectionChanged(IBandpass bandpass)
        {
            if (bandpass == null)
            {
                return;
            }

            if (_stateMachine.IsInMode(PMOnlineControl.Normal))
            {
                return;
            }

            if (IsReadOnly)
            {
                return;
            }

            bool selected = bandpass.IsSelected;
            // First throws when no circuit of this container holds the bandpass, so the handler
            // expects only bandpasses it subscribed to in AddBandpassControls.
            int bandpassIndex = _circuits.First((c) => { return c.ContainsBandpass(bandpass); }).IndexOf(bandpass);

            List<ICircuit> circuits = _circuits.FindAll(
                    (circuit) => { return circuit.HasAssociation(bandpass); });

            List<IBandpass> associatedBandpasses;
            // Used only as a check that some circuit holds an association for this bandpass; the
            // mirroring below uses the bandpass's own AssociatedBandpass.
            associatedBandpasses = circuits.Select(
                (ac) => ac.GetBandpass(bandpassIndex).AssociatedBandpass).ToList();

            //associated circuits exist and the associated bandpasses
            if (associatedBandpasses.Count == 0)
            {
                return;
            }

            var association = bandpass.AssociatedBandpass;
            bool passedInAssociation = false;

            // Passes the association, so its own preset text is preferred, then the preset text of
            // whatever it is associated with, which is usually the bandpass that changed.
            ToggleSpeakerTuningText(selected, association);

            // When the mirrored bandpass raises its own change, this bandpass already has the same
            // state, so that call neither toggles back nor raises BandpassChanged.
            if (association.IsSelected != selected)
            {
                if (selected)
                {
                    association.Select();
                }
                else
                {
                    association.Unselect();
                }

                passedInAssociation = true;
            }

            if (BandpassChanged != null)
            {
                if (passedInAssociation)
                {
                    // Raised once per associated circuit with its Id, the bandpass index, the new
                    // selection state and the muted state of the bandpass that changed.
                    circuits.ForEach(
                        (c) =>
                            BandpassChanged(c.Id, bandpassIndex, selected, bandpass.IsMuted));
                }
            }
        }

        /// <summary>
        /// Unmuting a bandpass on a speaker container during online control sets up impedance
        /// readings for its associated bandpass; MuteMediator is told of every change that passes
        /// the null checks.
        /// </summary>
        private void Bandpass_MutingChanged(IBandpass bandpass)
        {
            if (bandpass == null || bandpass.AssociatedBandpass == null)
            {
                return;
            }

            if (!IsRack && !bandpass.IsMuted && _stateMachine.IsInMode(PMOnlineControl.Normal) && bandpass.AssociatedBandpass != null)
            {
                AddImpedanceForBandpass(bandpass.AssociatedBandpass);
            }

            MuteMediator.Instance.MutingChange();
        }

        public void UnselectBandpasses()
        {
            // Read-only containers keep their selection; every control is expected to hold a
            // bandpass here.
            if (_bandpassControls != null && !IsReadOnly)
            {
                _bandpassControls.ForEach((c) =>
                {
                    c.Bandpass.Unselect();
                });
            }
        }

        /// <summary>
        /// Asks for confirmation first, and a No leaves every bandpass unchanged and returns false;
        /// otherwise each pair is associated, where a key that is not a SpeakerBandpass or a value
        /// that is not a RackBandpass becomes null and is skipped.
        /// </summary>
        private bool AssociateBandpasses(Dictionary<IBandpass, IBandpass> associations)
        {
            // 168329 Display a confirmation that overwrites some critical associations.
            if (!CheckExistingAssociationsForOverwrite(associations))
            {
                return false;
            }

            SpeakerBandpass speakerBandpass;
            RackBandpass rackBandpass;

            foreach (var bandpassPair in associations)
            {
                speakerBandpass = bandpassPair.Key as SpeakerBandpass;
                rackBandpass = bandpassPair.Value as RackBandpass;

                AssociateBandpasses(speakerBandpass, rackBandpass);
            }

            return true;
        }

        /// <summary>
        /// Check for existing associations which will be overwritten. Show a warning confirmation if there are
        /// associations which can be overwritten.
        /// Makes sense specially in GRID arrays. It may be the case when overwriting an association
        /// which is not visible on the screen, and the user may need to undo that overwrite.
        /// 168329
        /// </summary>
        /// <param name="associations"></param>
        /// <returns>Return true to continue with process; False to quit the changes.</returns>
        private bool CheckExistingAssociationsForOverwrite(Dictionary<IBandpass, IBandpass> associations)
        {
            // Three checks, any of which sets show: an associated speaker whose circuit already
            // has a rack partner other than the new one, the mirror of that for rack containers,
            // and any pair where either side is already associated elsewhere.
            bool show = false;

            foreach (var circuit in _circuits)
            {
                if (!IsRack)
                {
                    //Check to see if this is an association of speaker to rack
                    foreach (var key in associations.Keys)
                    {
                        if (circuit.HasAssociation(key))
                        {
                            if (circuit.Bandpasses[key.Index].AssociatedBandpass as RackBandpass != null)
                            {
                                IBandpass rack = associations[key];

                                // Can't check to see if rack in same circuit is associated, because that check only finds
                                // the first rack. There may be another one on the screen to worry about.
                                // So check for each bandpass.
                                if (rack.AssociatedBandpass != key)
                                {
                                    show = true;
                                    // Break leaves only the inner loop; show stays true and the
                                    // outer loop keeps going without effect.
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    //Check to see if this is an association of rack to speaker
                    foreach (var bandpass in associations.Values)
                    {
                        if (circuit.HasAssociation(bandpass))
                        {
                            if (circuit.Bandpasses[bandpass.Index].AssociatedBandpass is SpeakerBandpass)
                            {
                                // The speaker is found by scanning pairs for this rack value;
                                // values can repeat, and then the first matching pair is used.
                                IBandpass speaker = associations.First(a => a.Value == bandpass).Key;

                                // Can't check to see if speaker in same circuit is associated, because that check only finds
                                // the first speaker. There may be another one on the screen to worry about.
                                // So check for each bandpass.
                                if (speaker.AssociatedBandpass != bandpass)
                                {
                                    show = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Also check to see if the requested association overwrites an existing association.
            // Do this for when the association is identical to the original; user may have unplugged or repatched.
            foreach (var assoc in associations)
            {
                // Example: speaker S associated with rack R1 and dropped onto R2 gives
                // S.AssociatedBandpass R1, not R2, so the dialog is shown; dropping R1 onto S
                // again asks nothing from this loop.
                if (assoc.Key.IsAssociated || assoc.Value.IsAssociated)
                {
                    if (assoc.Key.AssociatedBandpass != assoc.Value)
                    {
                        show = true;
                        break;
                    }
                }
            }

            if (show)
            {
                WPFMessageBoxResult result = WPFMessageBox.Show(TeltaNexStrings.APP_NAME,
                     "Some of the selected bandpasses have already been associated to amplifiers.\nWould you like to continue and replace any current associations?",
                     WPFMessageBoxButtons.YesNo,
                     WPFMessageBoxImage.Question);

                // Only an explicit No cancels; any other result lets the association go ahead.
                if (result == WPFMessageBoxResult.No)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Makes a bandpass association between a speaker bandpass and a rack bandpass.
        /// </summary>
        /// <param name="speakerBandpass"></param>
        /// <param name="rackBandpass"></param>
        private void AssociateBandpasses(SpeakerBandpass speakerBandpass, IBandpass rackBandpass)
        {
            // Pairs with either side missing are skipped; the bandpass overload passes null for
            // bandpasses of the wrong kind.
            if (speakerBandpass == (SpeakerBandpass)null || rackBandpass == null)
            {
                return;
            }

            var channelData = rackBandpass as IChannelData;

            TelnetLog.Assert(channelData != null);

            // Incompatible types are not associated here; the bandpass-mapping drop made them
            // compatible beforehand by retyping the rack bandpass.
            if (!speakerBandpass.Type.IsCompatible(rackBandpass.Type))
            {
                return;
            }

            //need to set any previous associations to null so that they aren't offset by the 
            //stacked on end transform offset addition below
            rackBandpass.AssociatedBandpass = null;
            speakerBandpass.AssociatedBandpass = null;

            // The actual link is made by BandpassHelper; both sides are then unselected, clearing
            // the highlight left from the drag.
            BandpassHelper.AssociateBandpasses(speakerBandpass, rackBandpass);
            rackBandpass.Unselect();
            speakerBandpass.Unselect();

            // Only speakers inside a generic speaker get a preset, and only when the rack bandpass
            // ended up associated.
            var speakerArray = speakerBandpass.ParentContainer.IsGenericSpeaker();
            if (speakerArray != null)
            {
                if (rackBandpass.IsAssociated)
                {
                    GenericSpeakerHelpers.LoadPreset(rackBandpass, channelData.DeviceKey, channelData.ChannelNumber, speakerArray);
                }
            }
        }

        /// <summary>
        /// Takes the rack-side bandpass, which carries the channel data, and uses the Index of its
        /// speaker partner to pick the control that shows the impedance, so that Index must equal
        /// the control's position here.
        /// </summary>
        private void AddImpedanceForBandpass(IBandpass bandpass)
        {
            SpeakerBandpass speakerBandpass = bandpass.AssociatedBandpass as SpeakerBandpass;

            IChannelData channelData = bandpass as IChannelData;

            TelnetLog.Assert(channelData != null);

            Node node = NodeCollectionManager.Instance.GetNodeByKey(channelData.DeviceKey) as Node;
            var doImpedanceNode = node as IDoImpedance;
            // Nodes that do not implement IDoImpedance get no reading and no test report row.
            if (doImpedanceNode != null)
            {
                var impedanceSV = doImpedanceNode.GetImpedance(channelData.ChannelNumber);

                _bandpassControls[speakerBandpass.Index].AssignImpedenceSV(impedanceSV);

                // The report is keyed by the output channel's Number from the node's channel
                // table.
                var ch = node.NodeManager.ChannelTable[channelData.ChannelNumber, eChannelType.Output];

                AddToTestSystemReport(channelData.DeviceKey, ch.Number, speakerBandpass,
                    impedanceSV.UnitValue);

                // Each linked output channel gets its own report row and a registered SV, so its
                // control also updates from that channel's impedance.
                if (channelData.HasLinkedChannels)
                {
                    foreach (var linkedChannelNumber in channelData.LinkedChannels)
                    {
                        var chLinked = node.NodeManager.ChannelTable[linkedChannelNumber, eChannelType.Output];
                        var impedanceSVLinked = doImpedanceNode.GetImpedance(linkedChannelNumber);

                        if (chLinked != null && impedanceSVLinked != null)
                        {
                            AddToTestSystemReport(channelData.DeviceKey, chLinked.Number, speakerBandpass,
                                impedanceSVLinked.UnitValue);

                            _bandpassControls[speakerBandpass.Index].RegisterLinkedImpedanceSVForUpdate(
                                impedanceSVLinked, chLinked.Number);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds or updates one test report row. The name is container, C plus group id, then
        /// bandpass type. Example: container Left, group 2 gives "Left C2 " followed by the type.
        /// IndexOf relies on the Equals of CircuitImpedanceData to find an existing row.
        /// </summary>
        private void AddToTestSystemReport(IVenueElementKey deviceKey, int channelNum, SpeakerBandpass speakerBandpass,
            double impedance)
        {
            CircuitImpedanceData data = new CircuitImpedanceData();
            string cgId = MuteMediator.Instance.GroupingToolboxVM.FindCircuitGroupId(speakerBandpass);

            string bandpassCircuitType = speakerBandpass.Type.ToString();

            data.CircuitName = string.Format("{0} C{1} {2}", speakerBandpass.ParentContainer.Name, cgId, bandpassCircuitType);
            data.ID = NodeCollectionManager.Instance.GetAddressFromKey(deviceKey);
            data.ChannelNum = channelNum;
            data.Impedance = impedance;

            int index = TestReportViewModel.CircuitTestReport.IndexOf(data);

            if (index != -1)
            {
                CircuitImpedanceData entry = TestReportViewModel.CircuitTestReport[index];
                // An existing row only has its impedance replaced; its other fields stay as they
                // were.
                entry.Impedance = impedance;
            }
            else
            {
                TestReportViewModel.CircuitTestReport.Add(data);
            }
        }

        /// <summary>
        /// Refreshes the impedance of a report row that already exists; bandpasses that are not
        /// speakers, lack associated channel data, or sit on a node without IDoImpedance change
        /// nothing.
        /// </summary>
        public void UpdateImpedance(IBandpass bandpass, bool isLinkedChannel, double impedanceValue)
        {
            try
            {
                SpeakerBandpass speakerBandpass = bandpass as SpeakerBandpass;

                if (speakerBandpass != null)
                {
                    IChannelData channelData = speakerBandpass.AssociatedBandpass as IChannelData;

                    if (channelData != null)
                    {
                        var node = NodeCollectionManager.Instance.GetNodeByKey(channelData.DeviceKey) as Node;

                        var doImpedanceNode = node as IDoImpedance;

                        if (doImpedanceNode != null)
                        {
                            CircuitImpedanceData data = new CircuitImpedanceData();
                            // The C is added here and left out of the format, so the name equals
                            // the "{0} C{1} {2}" form used by AddToTestSystemReport, which the
                            // IndexOf match depends on.
                            string cgId = "C" + MuteMediator.Instance.GroupingToolboxVM.FindCircuitGroupId(speakerBandpass);

                            string bandpassCircuitType = speakerBandpass.Type.ToString();

                            data.CircuitName = string.Format("{0} {1} {2}", speakerBandpass.ParentContainer.Name, cgId, bandpassCircuitType);
                            data.ID = NodeCollectionManager.Instance.GetAddressFromKey(channelData.DeviceKey);
                            // A linked channel is recorded under the number of the first linked
                            // output channel, matching the row added in AddImpedanceForBandpass.
                            // Rows not already present are never added here.
                            data.ChannelNum = isLinkedChannel
                                ? node.NodeManager.ChannelTable[channelData.LinkedChannels.First(), eChannelType.Output].Number
                                : channelData.ChannelNumber;

                            int index = TestReportViewModel.CircuitTestReport.IndexOf(data);

                            if (index != -1)
                            {
                                CircuitImpedanceData entry = TestReportViewModel.CircuitTestReport[index];
                                entry.Impedance = impedanceValue;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookups, such as a linked channel list with no entries,
                // is logged and the report is left as it was.
                TeltaNexLog.Log(ex);
            }
        }

        /// <summary>
        /// When selecting, shows the bandpass's own preset text, or else its association's; when
        /// deselecting, or when neither has a preset, the text is cleared to null.
        /// </summary>
        private void ToggleSpeakerTuningText(bool showText, IBandpass bandpass)
        {
            var assocBandpass = bandpass.AssociatedBandpass;

            //if selecting and own presetinfo is not null
            if (showText && bandpass.PresetInfo != null)
            {
                _speakerTuningMediator.DiagnosticText = bandpass.PresetInfo.Text;
            }
            //if selecting, bandpass has an association, and that association's preset info is not null
            else if (showText && assocBandpass != null && assocBandpass.PresetInfo != null)
            {
                _speakerTuningMediator.DiagnosticText = assocBandpass.PresetInfo.Text;
            }
            else
            {
                _speakerTuningMediator.DiagnosticText = null;
            }
        }
    }
}
