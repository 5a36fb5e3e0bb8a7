/*
 * Tracks one device's network, match and sync state and turns it, together with the current
 * workflow mode and the shared LED display flags, into a display row chosen from
 * DeviceStateTable.StateTable. Node aggregator, discovery manager, event aggregator and state
 * machine events update private flags and then call RaiseDeviceStateChanged, which tells bindings
 * to re-read the derived properties. Each derived getter re-runs the table lookup through
 * DeviceStateRow. NodeAddress must be set to an address the aggregator knows before those
 * properties are read, since they dereference the bound node. Dispose detaches every handler that
 * the constructor and AttachStorageNode attached.
 */
using System;
using Foundation;
using Caliburn.Micro;
using Foundation.Interfaces;
using Utilities;
using Foundation.Events;
using EventLog;
using System.Text;

namespace Venue
{
    public class DeviceStateMediator : PropertyChangedBase, IDeviceStateMediator, 
        IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>, IHandle<IShowMatchedLEDsChangedMessage>, IHandle<RouteAudioChangedEvent>
    {
        INodeAggregator _ncm;
        INodeEvents _ncmEvents;
        IDiscoveryManager _dm;
        /// <summary>
        /// Starts at 0 and the setter only acts on a changed value, so assigning 0 first leaves
        /// _node null and binds nothing.
        /// </summary>
        ushort _nodeAddress;
        IEventAggregator _events;
        IStateMachine _stateEvents;
        ProductInfoCollection _prodInfo;
        INode _node;
        /// <summary>
        /// ModeChange sets at most one of the mode flags, except that offline mode can also set
        /// _isRouteAudioMode.
        /// </summary>
        Boolean _isOfflineMode;
        bool _isMatchedDevicesMode;
        bool _isSyncDevicesMode;
        bool _isRunVenueMode;
        bool _isConflict;
        bool _isOnNetwork;
        bool _isMatched;
        bool _isSynchronized;
        /// <summary>
        /// The two "was" flags latch true when their matching current flag drops from true to
        /// false. They clear again when that flag becomes true or when ClearFlashingState runs.
        /// </summary>
        bool _wasOnNetwork;
        bool _wasSynchronized;
        bool _isDeviceStateVisible;
        bool _isRouteAudioMode;

        public DeviceStateMediator(INodeAggregator nodeAggregator, INodeEvents nodeEvents, IDiscoveryManager discoveryManager, IEventAggregator events, IStateMachine stateEvents, ProductInfoCollection prodInfo)
        {
            // A null dependency throws before any event is hooked, so a failed construction leaves
            // no dangling subscriptions.
            if (nodeAggregator == null ||
                nodeEvents == null ||
                discoveryManager == null ||
                events == null ||
                stateEvents == null ||
                prodInfo == null
                )
            {
                 throw new ArgumentNullException("DeviceStateMediator constructor");
            }

            _ncm = nodeAggregator ; 
            _ncmEvents = nodeEvents ; 
            _dm = discoveryManager;
            _events = events;
            _stateEvents = stateEvents;
            _prodInfo = prodInfo;

            // These events fire for every node, so each handler filters on NodeAddress itself.
            _ncmEvents.IsMatchedChanged += new IsMatchedChangedHandler(_ncmEvents_IsMatchedChanged);
            _ncmEvents.LegacyNodeAddressChanged += new LegacyNodeAddressChangedHandler(_ncmEvents_NodeAddressChanged);
            _ncmEvents.DeviceStateChanged += new DeviceStateChangedHandler(OnDeviceStateChanged);

            _dm.NodeOnline += new NodeOnlineOfflineHandler(_dm_NodeOnline);
            _dm.NodeOffline += new NodeOnlineOfflineHandler(_dm_NodeOffline);

            _events.Subscribe(this);

            // ModeChange re-reads the current mode from the state machine rather than from the
            // message, so any of these subscriptions leads to the same recomputation.
            _stateEvents.Subscribe(this, MainWorkflow.Online);
            _stateEvents.Subscribe(this, Online.OfflineConfigurationMode);
            _stateEvents.Subscribe(this, Online.OnlineConfigurationMode);
            _stateEvents.Subscribe(this, Online.RunVenueMode);
            _stateEvents.Subscribe(this, Online.RouteAudioMode);
            _stateEvents.Subscribe(this, Offline.RouteAudioMode);
        }

        /// <summary>
        /// Unsubscribes everything in the same set the constructor subscribed. The node handler is
        /// detached only if a node was ever bound.
        /// </summary>
        public void Dispose()
        {
            if (_node != null)
            {
                _node.INodeOnlineStatusChanged -= new INodeOnlineStatusChangedHandler(_node_INodeOnlineStatusChanged);
            }
            _ncmEvents.IsMatchedChanged -= _ncmEvents_IsMatchedChanged;
            _ncmEvents.LegacyNodeAddressChanged -= _ncmEvents_NodeAddressChanged;
            _ncmEvents.DeviceStateChanged -= OnDeviceStateChanged;
            _dm.NodeOnline -= _dm_NodeOnline;
            _dm.NodeOffline -= _dm_NodeOffline;

            _events.Unsubscribe(this);

            _stateEvents.Unsubscribe(this, MainWorkflow.Online);
            _stateEvents.Unsubscribe(this, Online.OfflineConfigurationMode);
            _stateEvents.Unsubscribe(this, Online.OnlineConfigurationMode);
            _stateEvents.Unsubscribe(this, Online.RunVenueMode);
            _stateEvents.Unsubscribe(this, Online.RouteAudioMode);
            _stateEvents.Unsubscribe(this, Offline.RouteAudioMode);
        }

        /// <summary>
        /// Clears all live flags before raising, so the raised row reflects the disconnect. For
        /// example, a synchronized device that drops ends with isOnNetwork false, wasOnNetwork
        /// true, isSynchronized false and wasSynchronized true. The state is kept visible only
        /// while the main workflow is Online.
        /// </summary>
        void _dm_NodeOffline(IDetectedNode node)
        {
            if (node.NodeAddress == this.NodeAddress)
            {
                SetIsOnNetwork(false);
                SetIsSynchronized(false);
                _isMatched = false;
                _isConflict = false;
                RaiseDeviceStateChanged();
                if (_stateEvents.IsInMode(MainWorkflow.Online))
                {
                    IsDeviceStateVisible = true;
                }
                else
                {
           
                    IsDeviceStateVisible = false;
                }
            }

        }

        /// <summary>
        /// Sets the network flag directly and clears the latch, then CheckConflict re-queries the
        /// discovery manager and overwrites _isOnNetwork with what it actually reports.
        /// </summary>
        void _dm_NodeOnline(IDetectedNode node)
        {
            if (node.NodeAddress == this.NodeAddress)
            {
                _isOnNetwork = true;
                _wasOnNetwork = false;
                CheckConflict();
                RaiseDeviceStateChanged();
            }
        }

        /// <summary>
        /// Follows only the node this mediator is bound to. When the address differs, the setter
        /// already re-binds; the extra AttachStorageNode call detaches before attaching, so the
        /// handler is not doubled.
        /// </summary>
        void _ncmEvents_NodeAddressChanged(ushort nodeAddressOld, ushort nodeAddressNew)
        {
            if (nodeAddressOld == NodeAddress)
            {
                NodeAddress = nodeAddressNew;
                AttachStorageNode();
            }
        }

        /// <summary>
        /// Raises only on a real change of the match value, so repeated events for the same state
        /// cause no refresh.
        /// </summary>
        void _ncmEvents_IsMatchedChanged(IAddressableDevice node)
        {
            if (node.Address == NodeAddress &&
                _isMatched != node.IsMatched)
            {
                _isMatched = node.IsMatched;
                CheckConflict();
                RaiseDeviceStateChanged();
            }
        }

        /// <summary>
        /// Re-binds the storage node (throwing if none exists at the new address), then seeds match
        /// and sync from it. _isOfflineMode is forced true here until the next ModeChange
        /// recomputes the mode flags.
        /// </summary>
        public ushort NodeAddress
        {
            get { return _nodeAddress; }
            set
            {
                if (_nodeAddress != value)
                {
                    _nodeAddress = value;
                    AttachStorageNode();
                    _isOfflineMode = true;
                    _isMatched = _node.IsMatched;
                    SetIsSynchronized(_node.Online);

                    NotifyOfPropertyChange(() => NodeAddress);
                    RaiseDeviceStateChanged();
                }
            }
        }

        /// <summary>
        /// The old node's handler is detached first so status events from a previously bound node
        /// stop arriving. The null check must precede CheckConflict, which reads _node.ClassName.
        /// </summary>
        private void AttachStorageNode()
        {
            if (_node != null)
            {
                _node.INodeOnlineStatusChanged -= _node_INodeOnlineStatusChanged;
            }
            _node = _ncm.GetByHiQnetAddress(_nodeAddress);
            if (_node == null)
            {
                throw new ArgumentNullException("DeviceStateMediator:NodeAddress: node is null");
            }

            _node.INodeOnlineStatusChanged += _node_INodeOnlineStatusChanged;
            CheckConflict();

        }

        /// <summary>
        /// Prefers the reporting node's Online value when it is ours, otherwise falls back to the
        /// bound node. It refreshes only when the sync flag would actually change.
        /// </summary>
        void _node_INodeOnlineStatusChanged(INode node)
        {
            Boolean online = false;
            if (node.Address == this.NodeAddress)
            {
                online = node.Online;
            }
            else
            {
                if (_node != null)
                {
                    online = _node.Online;
                }
            }
            if (_isSynchronized != online)
            {
                SetIsSynchronized(online);
                RaiseDeviceStateChanged();
            }
        }

        /// <summary>
        /// A conflict means a device is online at this address but its class name is not equivalent
        /// to the stored node's. The &amp;&amp; short-circuits, so matchedNode is dereferenced only
        /// when it is non-null. For example, when no node is online, isOnNetwork and isConflict
        /// both become false.
        /// </summary>
        void CheckConflict()
        {
            IDetectedNode matchedNode = _dm.GetOnlineNode(_nodeAddress);
            SetIsOnNetwork(matchedNode != null);

            _isConflict = _isOnNetwork && !_prodInfo.IsEquivalentClassName(matchedNode.ClassName, _node.ClassName);

        }

        /// <summary>
        /// Transitions: true to false sets the latch, and false to true clears it. Calls with an
        /// unchanged value leave the latch as it was, so a later false-to-false call keeps a
        /// pending wasOnNetwork.
        /// </summary>
        void SetIsOnNetwork(bool p)
        {
            if (_isOnNetwork && p == false)
            {
                _wasOnNetwork = true;
            }
            _isOnNetwork = p;
            if (_isOnNetwork == true)
            {
                _wasOnNetwork = false;
            }
        }
        /// <summary>
        /// Same latch rules as SetIsOnNetwork, applied to synchronization.
        /// </summary>
        void SetIsSynchronized(bool p)
        {
            if (_isSynchronized && p == false)
            {
                _wasSynchronized = true;
            }

            _isSynchronized = p;
            if (_isSynchronized == true)
            {
                _wasSynchronized = false;
            }
        }

        /// <summary>
        /// Ignores other nodes and the main Offline workflow, then reads the bound node's current
        /// state bits rather than the passed value.
        /// </summary>
        private void OnDeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
        {
            if (!_node.Address.Equals(nodeAddress) ||
                _stateEvents.IsInMode(MainWorkflow.Offline))
            {
                return;
            }
            UpdateDeviceState();
        }

        /// <summary>
        /// Each test requires every bit of the named flag value to be set. Any of the three
        /// conditions makes the state visible, and otherwise it is hidden.
        /// </summary>
        private void UpdateDeviceState()
        {
            if ((_node.CurrentDeviceState & enDeviceState.DeviceFAIObjectNegativeCounterOffset) == enDeviceState.DeviceFAIObjectNegativeCounterOffset ||
                    (_node.CurrentDeviceState & enDeviceState.DeviceStateTimedOutBit) == enDeviceState.DeviceStateTimedOutBit)
            {
                IsDeviceStateVisible = true;
            }
            else if ((_node.CurrentDeviceState & enDeviceState.DeviceDirtyBit) == enDeviceState.DeviceDirtyBit)
            {
                IsDeviceStateVisible = true;
            }
            else
            {
                IsDeviceStateVisible = false;

            }
            RaiseDeviceStateChanged();
        }

        /// <summary>
        /// Notifies every property derived from the table. IsDeviceStateVisible is not in this
        /// list, so visibility changes rely on that setter's own notification.
        /// </summary>
        private void RaiseDeviceStateChanged()
        {
            NotifyOfPropertyChange(() => IsShowingMatchedLEDs);
            NotifyOfPropertyChange(() => IsShowingUnmatchedLEDs);
            NotifyOfPropertyChange(() => DeviceStateLED);
            NotifyOfPropertyChange(() => DeviceStateText);
            NotifyOfPropertyChange(() => DeviceStateEnabled);
            NotifyOfPropertyChange(() => DeviceState);
            NotifyOfPropertyChange(() => DeviceStateColor);
        }

        /// <summary>
        /// Backed by the DeviceLEDState singleton, so the value is shared by every reader of that
        /// instance. This setter notifies only this mediator.
        /// </summary>
        public Boolean IsShowingMatchedLEDs
        {
            get { return DeviceLEDState.Instance.IsShowingMatchedLEDs; }
            set
            {
                if ( DeviceLEDState.Instance.IsShowingMatchedLEDs != value )
                {
                    DeviceLEDState.Instance.IsShowingMatchedLEDs = value;
                    NotifyOfPropertyChange(() => IsShowingMatchedLEDs);
                    RaiseDeviceStateChanged();
                }
            }
        }

        public Boolean IsShowingUnmatchedLEDs
        {
            get { return DeviceLEDState.Instance.IsShowingUnmatchedLEDs; }
            set
            {
                if (DeviceLEDState.Instance.IsShowingUnmatchedLEDs != value)
                {
                    DeviceLEDState.Instance.IsShowingUnmatchedLEDs = value;
                    NotifyOfPropertyChange(() => IsShowingUnmatchedLEDs);
                    RaiseDeviceStateChanged();
                }
            }
        }


        /// <summary>
        /// Overrides the row's LED: a matched device shows blinking green when matched LEDs are
        /// shown, otherwise green. An unmatched device shows red when unmatched LEDs are shown,
        /// otherwise green. The value is written onto the returned row object, which for a table
        /// match is the entry in DeviceStateTable.StateTable itself. Reading DeviceStateRow first
        /// can set _isMatched true for an online node, which this check then sees.
        /// </summary>
        public DeviceStateLEDType DeviceStateLED
        {
            get
            {
                DeviceStateMediatorRow deviceStateRow = this.DeviceStateRow;

                if ( _isMatched )
                {
                    if (IsShowingMatchedLEDs)
                    {
                        deviceStateRow.DeviceStateLED = DeviceStateLEDType.BlinkingGreen; ;
                    }
                    else
                    {
                        deviceStateRow.DeviceStateLED = DeviceStateLEDType.Green;
                    }
                }
                else
                {
                    if (IsShowingUnmatchedLEDs)
                    {
                        deviceStateRow.DeviceStateLED = DeviceStateLEDType.Red;
                    }
                    else
                    {
                        deviceStateRow.DeviceStateLED = DeviceStateLEDType.Green;
                    }
                    
                }
                return deviceStateRow.DeviceStateLED;
            }
        }

        public DeviceStateEnabledType DeviceStateEnabled
        {
            get 
            {
                DeviceStateMediatorRow deviceStateRow = this.DeviceStateRow;

                return deviceStateRow.DeviceStateEnabled;
            }
        }

        /// <summary>
        /// Reading this has side effects: an online bound node forces matched, on-network and
        /// synchronized true, which also clears both latches. Rows are tried in table order and the
        /// first match wins, so reordering the table changes results.
        /// </summary>
        private DeviceStateMediatorRow DeviceStateRow
        {
            get
            {
                if (_node.Online)
                {
                    _isMatched = true;
                    SetIsOnNetwork(true);
                    SetIsSynchronized(true);
                }

                foreach (DeviceStateMediatorRow r in DeviceStateTable.StateTable)
                {
                    if (IsDeviceStateMatch(r))
                    {
                        return r;
                    }
                }
                // Dumps every flag the row predicates use, so a missing table entry can be
                // diagnosed from the failure and warning logs.
                StringBuilder s = new StringBuilder();
                s.AppendLine("Using default DeviceStateMediatorRow");
                s.AppendLine("_isOfflineMode = " + _isOfflineMode.ToString());
                s.AppendLine("_isMatchedDevicesMode = " + _isMatchedDevicesMode.ToString());
                s.AppendLine("_isSyncDevicesMode = " + _isSyncDevicesMode.ToString());
                s.AppendLine("_isRunVenueMode = " + _isRunVenueMode.ToString());
                s.AppendLine("_isConflict = " + _isConflict.ToString());
                s.AppendLine("IsShowingMatchedLEDs = " + IsShowingMatchedLEDs.ToString());
                s.AppendLine("IsShowingUnmatchedLEDs = " + IsShowingUnmatchedLEDs.ToString());
                s.AppendLine("_isOnNetwork = " + _isOnNetwork.ToString());
                s.AppendLine("_isMatched = " + _isMatched.ToString());
                s.AppendLine("_isSynchronized = " + _isSynchronized.ToString());
                s.AppendLine("_wasOnNetwork = " + _wasOnNetwork.ToString());
                s.AppendLine("_wasSynchronized = " + _wasSynchronized.ToString());
                s.AppendLine("_isRouteAudioOnlineMode = " + _isRouteAudioMode.ToString());

                TelnetLog.Fail(s.ToString());
                TeltaNexLog.Log(_node.Address, logType.warning, logCategory.venueNode, logPriority.high, DateTime.Now, "DeviceStateRow",s.ToString());
				
                return DefaultRow;
            }
        }

        /// <summary>
        /// A fresh object on each read. For example, on network gives Discovered and "Discovered";
        /// off network gives NotConnected and "Uninitialized"; the LED is green in both cases and
        /// the remaining fields keep their defaults.
        /// </summary>
        private DeviceStateMediatorRow DefaultRow
        {
            get
            {
                return new DeviceStateMediatorRow()
                {
                    DeviceState = _isOnNetwork ? Foundation.Interfaces.DeviceStateType.Discovered : Foundation.Interfaces.DeviceStateType.NotConnected,
                    DeviceStateText = _isOnNetwork ? "Discovered" : "Uninitialized",
                    DeviceStateLED = DeviceStateLEDType.Green
                };
            }
        }

        /// <summary>
        /// A null row field is a wildcard, and each non-null field must equal the current flag. For
        /// example, a row with only IsOfflineMode = true set matches any offline state. NodeCheck
        /// predicates must all pass on the bound node. A null list skips node checks, and an empty
        /// list also passes because TrueForAll returns true.
        /// </summary>
        private bool IsDeviceStateMatch(DeviceStateMediatorRow row)
        {
            if (
                (row.IsOfflineMode != null && row.IsOfflineMode != _isOfflineMode) ||
                (row.IsMatchedDevicesMode != null && row.IsMatchedDevicesMode != _isMatchedDevicesMode) ||
                (row.IsSyncDevicesMode != null && row.IsSyncDevicesMode != _isSyncDevicesMode) ||
                (row.IsRunVenueMode != null && row.IsRunVenueMode != _isRunVenueMode) ||
                (row.IsRouteAudioMode != null && row.IsRouteAudioMode != _isRouteAudioMode) ||
                (row.IsConflict!=null && row.IsConflict!= _isConflict) ||
                (row.IsShowingMatchedLEDs!=null && row.IsShowingMatchedLEDs != IsShowingMatchedLEDs )||
                (row.IsShowingUnmatchedLEDs != null && row.IsShowingUnmatchedLEDs != IsShowingUnmatchedLEDs ) ||
                (row.IsOnNetwork!= null && row.IsOnNetwork != _isOnNetwork) || 
                (row.IsMatched!= null && row.IsMatched!= _isMatched) ||
                (row.IsSynchronized!= null && row.IsSynchronized != _isSynchronized) ||
                (row.WasOnNetwork != null && row.WasOnNetwork != _wasOnNetwork) ||
                (row.WasSynchronized != null && row.WasSynchronized != _wasSynchronized)
                )
            {
                return false;
            };
            if (row.NodeCheck != null)
            {
                return row.NodeCheck.TrueForAll(x => x(_node));
               
            }
            return true;
        }

        public String DeviceStateText
        {
            get 
            {
                DeviceStateMediatorRow deviceStateRow = this.DeviceStateRow;

                return deviceStateRow.DeviceStateText;

             }
        }

        public DeviceStateType DeviceState
        {
            get 
            {
                DeviceStateMediatorRow deviceStateRow = this.DeviceStateRow;

                return deviceStateRow.DeviceState;
            }
        }

        /// <summary>
        /// Refreshes bindings only if a latch was actually set, but hides the state on every call.
        /// </summary>
        public void ClearFlashingState()
        {
            Boolean changed = false;
            if (_wasOnNetwork == true)
            {
                _wasOnNetwork = false;
                changed = true;
            }
            if (_wasSynchronized == true)
            {
                _wasSynchronized = false;
                changed = true;
            }
            if (changed == true)
            {
                RaiseDeviceStateChanged();
            }
            IsDeviceStateVisible = false;
        }

        public bool IsDeviceStateVisible
        {
            get { return _isDeviceStateVisible; }
            private set
            {
                _isDeviceStateVisible = value;
                NotifyOfPropertyChange(() => IsDeviceStateVisible);
            }
        }

        /// <summary>
        /// Returns Transparent while hidden, otherwise the matched row's colour. The row lookup,
        /// with its side effects and possible log, runs even when hidden.
        /// </summary>
        public System.Drawing.Color DeviceStateColor
        {
            get
            {
                System.Drawing.Color color = DeviceStateRow.DeviceStateColor;
                bool visible = IsDeviceStateVisible;
                if (IsDeviceStateVisible == false)
                {
                    return System.Drawing.Color.Transparent;
                }
                return DeviceStateRow.DeviceStateColor;
            }
        }

        public void Handle(IModeLeftMessage message)
        {
            ResetSynchronized(message);
            ModeChange();
        }

        public void Handle(IModeEnteredMessage message)
        {
            ResetSynchronized(message);
            ModeChange();
        }

        /// <summary>
        /// Only entering or leaving the main Online or Offline workflow resets sync. The fields are
        /// assigned directly, bypassing SetIsSynchronized, so no latch is recorded.
        /// </summary>
        private void ResetSynchronized(IModeChangedMessage message)
        {
            if (message.CallingMode.Equals(MainWorkflow.Online)||
                message.CallingMode.Equals(MainWorkflow.Offline))
            {
                _isSynchronized = false;
                _wasSynchronized = false;
            }
        }

        /// <summary>
        /// Modes are tested in a fixed priority order and the first hit wins. Offline may
        /// additionally set route audio. If no mode matches, every mode flag stays false. Only the
        /// Offline branch hides the state.
        /// </summary>
        private void ModeChange()
        {
            setAllModesToFalse();
            if (_stateEvents.IsInMode(MainWorkflow.Offline))
            {
                _isOfflineMode = true;
                IsDeviceStateVisible = false;
                if (_stateEvents.IsInMode(Offline.RouteAudioMode))
                {
                    _isRouteAudioMode = true;
                }
            }
            else if (_stateEvents.IsInMode(Online.OfflineConfigurationMode))
            {
                _isMatchedDevicesMode = true;
            }
            else if (_stateEvents.IsInMode(Online.OnlineConfigurationMode))
            {
                _isSyncDevicesMode = true;
            }
            else if (_stateEvents.IsInMode(Online.RunVenueMode))
            {
                _isRunVenueMode = true;
            }
            else if (_stateEvents.IsInMode(Online.RouteAudioMode))
            {
                _isRouteAudioMode = true;        
            }
            RaiseDeviceStateChanged();
        }

        /// <summary>
        /// Touches only the mode flags; network, match, sync and latch flags are kept.
        /// </summary>
        private void setAllModesToFalse()
        {
            _isOfflineMode = false;
            _isRouteAudioMode = false;
            _isRunVenueMode = false;
            _isMatchedDevicesMode = false;
            _isSyncDevicesMode = false;
        }

        /// <summary>
        /// Only refreshes, because the LED flags are read live from the shared singleton.
        /// </summary>
        public void Handle(IShowMatchedLEDsChangedMessage message)
        {
            RaiseDeviceStateChanged();
        }

        public void Handle(RouteAudioChangedEvent message)
        {
            RaiseDeviceStateChanged();
        }
    }
}
