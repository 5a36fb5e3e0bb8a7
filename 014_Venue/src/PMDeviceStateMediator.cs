/*
 * Keeps the display state of one device in the pre-show workflow. It listens to node events, the
 * discovery manager, aggregated messages and workflow mode changes, and records what it learns in
 * boolean flags. The first matching row of PMDeviceStateTable maps those flags to a status text,
 * state, enabled type and colour. Every change ends in RaiseDeviceStateChanged, which makes bound
 * views read those properties again, and each read re-runs the table lookup. NodeAddress has to be
 * set to an address the node aggregator knows before node-specific events arrive, because several
 * handlers use the attached node directly. Dispose removes the subscriptions that the constructor
 * and AttachStorageNode add.
 */
using System;
using System.Drawing;
using System.Text;
using Caliburn.Micro;

using Foundation;
using Foundation.Interfaces;
using Foundation.Events;
using Utilities;

using EventLog;

namespace Venue
{
    public class PMDeviceStateMediator : PropertyChangedBase,
                                                IDeviceStateMediator,
                                                IDisposable,
                                                IHandleModeChanged<IModeEnteredMessage>,
                                                IHandleModeChanged<IModeLeftMessage>,
                                                IHandle<IShowMatchedLEDsChangedMessage>,
                                                IHandle<RouteAudioChangedEvent>
    {
        INodeAggregator _ncm;
        INodeEvents _ncmEvents;
        IDiscoveryManager _dm;
        ushort _nodeAddress;
        IEventAggregator _events;
        IStateMachine _stateEvents;
        ProductInfoCollection _prodInfo;
        INode _node;
        /// <summary>
        /// The three mode flags mirror the current workflow mode and are rebuilt by ModeChange. The
        /// remaining flags describe the device and are what table rows are tested against.
        /// </summary>
        bool _isOfflineMode;
        bool _isMatchedDevicesMode;
        bool _isSyncDevicesMode;
        bool _isConflict;
        bool _isOnNetwork;
        bool _isMatched;
        bool _isSynchronized;
        /// <summary>
        /// The _was flags latch a drop. Each becomes true when its current flag goes from true to
        /// false, and clears when that flag becomes true again or in ClearFlashingState.
        /// </summary>
        bool _wasOnNetwork;
        bool _wasSynchronized;

        bool _isDeviceStateVisible;

        public PMDeviceStateMediator(INodeAggregator nodeAggregator,
                                      INodeEvents nodeEvents,
                                      IDiscoveryManager discoveryManager,
                                      IEventAggregator events,
                                      IStateMachine stateEvents,
                                      ProductInfoCollection prodInfo)
        {
            // Any missing dependency fails construction. The message text is passed as the
            // exception's parameter name.
            if (nodeAggregator == null || nodeEvents == null || discoveryManager == null || events == null || stateEvents == null || prodInfo == null)
            {
                throw new ArgumentNullException("DeviceStateMediator constructor");
            }

            _ncm = nodeAggregator;
            _ncmEvents = nodeEvents;
            _dm = discoveryManager;
            _events = events;
            _stateEvents = stateEvents;
            _prodInfo = prodInfo;

            _ncmEvents.IsMatchedChanged += _ncmEvents_IsMatchedChanged;
            _ncmEvents.LegacyNodeAddressChanged += _ncmEvents_NodeAddressChanged;
            _ncmEvents.DeviceStateChanged += OnDeviceStateChanged;

            _dm.NodeOnline += _dm_NodeOnline;
            _dm.NodeOffline += _dm_NodeOffline;

            // The aggregator subscription routes IShowMatchedLEDsChangedMessage and
            // RouteAudioChangedEvent to the Handle methods. The three state machine subscriptions
            // deliver enter and leave messages for those workflow modes only.
            _events.Subscribe(this);

            _stateEvents.Subscribe(this, PMPreShowWorkflow.OfflineDevices);
            _stateEvents.Subscribe(this, PMPreShowWorkflow.MatchAndSyncDevices);
            _stateEvents.Subscribe(this, PMPreShowWorkflow.CheckDeviceState);
        }

        #region IDisposable

        public void Dispose()
        {
            if (_node != null)
                _node.INodeOnlineStatusChanged -= _node_INodeOnlineStatusChanged;

            _ncmEvents.IsMatchedChanged -= _ncmEvents_IsMatchedChanged;
            _ncmEvents.LegacyNodeAddressChanged -= _ncmEvents_NodeAddressChanged;
            _ncmEvents.DeviceStateChanged -= OnDeviceStateChanged;

            _dm.NodeOnline -= _dm_NodeOnline;
            _dm.NodeOffline -= _dm_NodeOffline;

            _events.Unsubscribe(this);

            _stateEvents.Unsubscribe(this, PMPreShowWorkflow.OfflineDevices);
            _stateEvents.Unsubscribe(this, PMPreShowWorkflow.MatchAndSyncDevices);
            _stateEvents.Unsubscribe(this, PMPreShowWorkflow.CheckDeviceState);
        }
        #endregion

        #region NodeAddress

        private void _dm_NodeOffline(IDetectedNode node)
        {
            // Going offline drops network and sync through the setters, so a device that had
            // either latches the matching _was flag, while matched and conflict are cleared
            // outright. The status light stays visible only in the CheckDeviceState mode.
            if (node.NodeAddress == this.NodeAddress)
            {
                SetIsOnNetwork(false);
                SetIsSynchronized(false);

                _isMatched = false;
                _isConflict = false;
                _isOfflineMode = _stateEvents.IsInMode(PMPreShowWorkflow.OfflineDevices);
                RaiseDeviceStateChanged();
                if (_stateEvents.IsInMode(PMPreShowWorkflow.CheckDeviceState))
                    IsDeviceStateVisible = true;
                else
                    IsDeviceStateVisible = false;
            }
        }

        private void _dm_NodeOnline(IDetectedNode node)
        {
            // Ignored outside CheckDeviceState. CheckConflict asks the discovery manager again, so
            // _isOnNetwork ends up reflecting whether it still lists this address.
            if (node.NodeAddress == this.NodeAddress && _stateEvents.IsInMode(PMPreShowWorkflow.CheckDeviceState))
            {
                _isOnNetwork = true;
                _wasOnNetwork = false; //we're no longer flashing
                CheckConflict();
                RaiseDeviceStateChanged();
            }
        }

        private void _ncmEvents_NodeAddressChanged(ushort nodeAddressOld, ushort nodeAddressNew)
        {
            // Follows the device to its new address. The property setter re-attaches the node and
            // re-reads its state because the address differs.
            if (nodeAddressOld == this.NodeAddress)
            {
                this.NodeAddress = nodeAddressNew;
                AttachStorageNode();
            }
        }

        private void _ncmEvents_IsMatchedChanged(IAddressableDevice node)
        {
            // Acts only on a real change of the matched flag for this address, so repeated reports
            // raise no notifications.
            if (node.Address == this.NodeAddress && this._isMatched != node.IsMatched)
            {
                _isMatched = node.IsMatched;
                CheckConflict();
                RaiseDeviceStateChanged();
            }
        }

        public ushort NodeAddress
        {
            get
            {
                return _nodeAddress;
            }
            // Precondition: the aggregator must hold a node for the new address, otherwise
            // AttachStorageNode throws. Assigning the current value does nothing, so assigning 0
            // before any other address attaches no node.
            set
            {
                if (_nodeAddress != value)
                {
                    _nodeAddress = value;
                    AttachStorageNode();

                    _isOfflineMode = _stateEvents.IsInMode(PMPreShowWorkflow.OfflineDevices);
                    _isMatched = _node.IsMatched;
                    // Sync comes from the node's Online flag, and dropping from true latches
                    // _wasSynchronized.
                    SetIsSynchronized(_node.Online);

                    NotifyOfPropertyChange(() => this.NodeAddress);
                    RaiseDeviceStateChanged();
                }
            }
        }

        /// <summary>
        /// Moves the online-status subscription from the previously attached node to the node at
        /// _nodeAddress, so only one node feeds this mediator. It then recomputes the network and
        /// conflict flags.
        /// </summary>
        void AttachStorageNode()
        {
            if (_node != null)
                _node.INodeOnlineStatusChanged -= _node_INodeOnlineStatusChanged;

            _node = _ncm.GetByHiQnetAddress(_nodeAddress);

            if (_node == null)
                throw new ArgumentNullException("DeviceStateMediator:NodeAddress: node is null");

            _node.INodeOnlineStatusChanged += _node_INodeOnlineStatusChanged;

            CheckConflict();
        }

        private void _node_INodeOnlineStatusChanged(INode node)
        {
            bool p;
            // Falls back to the attached node's flag, or to false when none is attached.
            // Notifications go out only when the sync state actually changes.
            if (node.Address == this.NodeAddress) //this should always happen for all valid cases, but I don't know the initial conditions
                p = node.Online;
            else
                p = _node != null ? _node.Online : false;

            if (_isSynchronized != p)
            {
                SetIsSynchronized(p);
                RaiseDeviceStateChanged();
            }
        }

        private void CheckConflict()
        {
            // A conflict means the device is seen online but its class name is not equivalent, by
            // the product info rules, to the class name stored for the node. The && stops
            // evaluation when nothing is online, so n is read only when it was found.
            var n = _dm.GetOnlineNode(_nodeAddress);
            SetIsOnNetwork(n != null);

            _isConflict = _isOnNetwork && !_prodInfo.IsEquivalentClassName(n.ClassName, _node.ClassName);
        }

        private void SetIsOnNetwork(bool p)
        {
            // Example: true then false sets _wasOnNetwork, false then true clears it, and false
            // then false leaves it unchanged. SetIsSynchronized latches the same way.
            if (_isOnNetwork && !p) _wasOnNetwork = true;
            _isOnNetwork = p;
            if (_isOnNetwork) _wasOnNetwork = false;
        }

        private void SetIsSynchronized(bool p)
        {
            if (_isSynchronized && !p) _wasSynchronized = true;
            _isSynchronized = p;
            if (_isSynchronized) _wasSynchronized = false;
        }

        #endregion


        void OnDeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
        {
            // Ignores events for other addresses, and all events while the main workflow is
            // gathering service packets. _node must already be attached.
            if (!_node.Address.Equals(nodeAddress) ||
                _stateEvents.IsInMode(MainWorkflow.GatherServicePackets))
                return;

            UpdateDeviceState();
        }

        private void UpdateDeviceState()
        {
            // Each test needs every bit of its flag set. Fault, component failure flashing and
            // warning all make the light visible. Only the colour chosen by the table differs
            // between them.
            if (((_node.CurrentDeviceState & enDeviceState.Fault) == enDeviceState.Fault) ||
                ((_node.CurrentDeviceState & enDeviceState.ComponentFailureFlashing) == enDeviceState.ComponentFailureFlashing))
            {
                IsDeviceStateVisible = true;
            }
            else if ((_node.CurrentDeviceState & enDeviceState.Warning) == enDeviceState.Warning)
            {
                IsDeviceStateVisible = true;
            }
            else
            {
                IsDeviceStateVisible = false;
            }

            RaiseDeviceStateChanged();
        }

        void RaiseDeviceStateChanged()
        {
            // Each of these getters runs the table lookup again when the view reads it.
            NotifyOfPropertyChange(() => this.DeviceStateText);
            NotifyOfPropertyChange(() => this.DeviceStateEnabled);
            NotifyOfPropertyChange(() => this.DeviceState);
            NotifyOfPropertyChange(() => this.DeviceStateColor);
        }

        #region IDeviceStateMediator

        public bool IsShowingMatchedLEDs
        {
            // The value lives on the shared DeviceLEDState instance, so every mediator sees the
            // same setting. A change notifies and refreshes the derived state.
            get { return DeviceLEDState.Instance.IsShowingMatchedLEDs; }
            set
            {
                if (DeviceLEDState.Instance.IsShowingMatchedLEDs != value)
                {
                    DeviceLEDState.Instance.IsShowingMatchedLEDs = value;
                    NotifyOfPropertyChange(() => this.IsShowingMatchedLEDs);
                    RaiseDeviceStateChanged();
                }
            }
        }

        public bool IsShowingUnmatchedLEDs
        {
            get { return DeviceLEDState.Instance.IsShowingUnmatchedLEDs; }
            set
            {
                if (DeviceLEDState.Instance.IsShowingUnmatchedLEDs != value)
                {
                    DeviceLEDState.Instance.IsShowingUnmatchedLEDs = value;
                    NotifyOfPropertyChange(() => this.IsShowingUnmatchedLEDs);
                    RaiseDeviceStateChanged();
                }
            }
        }

        public DeviceStateLEDType DeviceStateLED
        {
            get
            {
                // Always Enabled, whatever the matched row holds.
                return DeviceStateLEDType.Enabled;
            }
        }

        public DeviceStateEnabledType DeviceStateEnabled
        {
            get
            {
                var row = DeviceStateRow;
                return row.DeviceStateEnabled;
            }
        }

        DeviceStateMediatorRow DeviceStateRow
        {
            // Reading any derived property has side effects. While the node is online, matched,
            // on-network and synchronized are forced true, which also clears both _was latches.
            // Rows are tried in table order and the first match wins. Example: outside the
            // workflow modes, an online node with no conflict and no fault flags fails row 1,
            // which needs IsMatched false. It then skips the mode rows, fails both NodeCheck rows
            // and lands on row 11.
            get
            {
                if (_node.Online)
                {
                    _isMatched = true;
                    SetIsOnNetwork(true);
                    SetIsSynchronized(true);
                }

                foreach (var row in PMDeviceStateTable.StateTable)
                {
                    if (IsDeviceStateMatch(row))
                        return row;
                }

                // When no row matches, the flags are logged as a low-priority warning and the
                // default row is used.
                var sb = new StringBuilder();
                sb.AppendLine("Using default DeviceStateMediatorRow");
                sb.AppendLine("_isOfflineMode = " + _isOfflineMode);
                sb.AppendLine("_isMatchedDevicesMode = " + _isMatchedDevicesMode);
                sb.AppendLine("_isSyncDevicesMode = " + _isSyncDevicesMode);
                sb.AppendLine("_isConflict = " + _isConflict);
                sb.AppendLine("_isMatched = " + _isMatched);
                sb.AppendLine("_isSynchronized = " + _isSynchronized);
                TeltaNexLog.Log(_node.Address, logType.Warning, logCategory.Venue, logPriority.Low, DateTime.Now, 
                    "DeviceStateRow", sb.ToString());
                return DefaultRow;
            }
        }

        DeviceStateMediatorRow DefaultRow
        {
            get
            {
                // Built fresh on each call. The state is Discovered when the device is on the
                // network and Uninitialized otherwise, the LED is enabled, and the other values
                // stay at their defaults.
                return new DeviceStateMediatorRow()
                {
                    DeviceState = _isOnNetwork ? DeviceStateType.Discovered : DeviceStateType.Uninitialized,
                    DeviceStateText = _isOnNetwork ? "Discovered" : "Uninitialized",
                    DeviceStateLED = DeviceStateLEDType.Enabled
                };
            }
        }

        bool IsDeviceStateMatch(DeviceStateMediatorRow row)
        {
            // A null condition on a row is a wildcard, and a set condition must equal the current
            // flag. For NodeCheck, every predicate must hold for the attached node, and an empty
            // list passes.
            if (row.IsOfflineMode != null && row.IsOfflineMode != _isOfflineMode) return false;
            if (row.IsMatchedDevicesMode != null && row.IsMatchedDevicesMode != _isMatchedDevicesMode) return false;
            if (row.IsSyncDevicesMode != null && row.IsSyncDevicesMode != _isSyncDevicesMode) return false;
            if (row.IsConflict != null && row.IsConflict != _isConflict) return false;
            if (row.IsOnNetwork != null && row.IsOnNetwork != _isOnNetwork) return false;
            if (row.IsMatched != null && row.IsMatched != _isMatched) return false;
            if (row.IsSynchronized != null && row.IsSynchronized != _isSynchronized) return false;
            if (row.WasOnNetwork != null && row.WasOnNetwork != _wasOnNetwork) return false;
            if (row.WasSynchronized != null && row.WasSynchronized != _wasSynchronized) return false;
            if (row.NodeCheck != null && !row.NodeCheck.TrueForAll(x => x(_node))) return false;
            return true;
        }


        public string DeviceStateText
        {
            get
            {
                var rc = DeviceStateRow;
                return rc.DeviceStateText;
            }
        }

        public DeviceStateType DeviceState
        {
            get
            {
                var rc = DeviceStateRow;
                return rc.DeviceState;
            }
        }

        public void ClearFlashingState()
        {
            // Clears both latches and notifies only if one of them was set. The status light is
            // always hidden afterwards.
            bool raise = false;
            if (_wasOnNetwork == true)
            {
                _wasOnNetwork = false;
                raise = true;
            }
            if (_wasSynchronized == true)
            {
                _wasSynchronized = false;
                raise = true;
            }
            if (raise == true)
                RaiseDeviceStateChanged();

            IsDeviceStateVisible = false;
        }

        public bool IsDeviceStateVisible
        {
            get { return _isDeviceStateVisible; }
            // Notifies on every assignment, even when the value is unchanged.
            private set
            {
                _isDeviceStateVisible = value;
                NotifyOfPropertyChange(() => this.IsDeviceStateVisible);
            }
        }

        public Color DeviceStateColor
        {
            get
            {
                var rc = DeviceStateRow.DeviceStateColor;
                var vis = IsDeviceStateVisible;
                // A hidden status light gives a transparent colour; otherwise the matched row's
                // colour is used.
                if (!IsDeviceStateVisible)
                    return Color.Transparent;
                else
                    return DeviceStateRow.DeviceStateColor;
            }
        }

        #endregion


        #region PMWorkflowStateEvents

        /// <summary>
        /// Leaving and entering a mode are handled the same way: the sync flags may be reset, then
        /// all mode flags are recomputed from the state machine.
        /// </summary>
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

        void ResetSynchronized(IModeChangedMessage message)
        {
            // Only the three workflow modes this mediator subscribes to reset sync. Both flags are
            // cleared directly, not through SetIsSynchronized, so no latch is set and the
            // following ModeChange finds nothing to latch.
            if (message.CallingMode.Equals(PMPreShowWorkflow.MatchAndSyncDevices) || message.CallingMode.Equals(PMPreShowWorkflow.OfflineDevices)
                || message.CallingMode.Equals(PMPreShowWorkflow.CheckDeviceState))
            {
                    _isSynchronized = false;
                _wasSynchronized = false;

            }
        }

        void ModeChange()
        {
            // Modes are rebuilt from scratch, and OfflineDevices wins if the state machine reports
            // more than one. Entering it also hides the light and drops network state, which
            // latches _wasOnNetwork if the device was on the network.
            setAllModesToFalse();
            if (_stateEvents.IsInMode(PMPreShowWorkflow.OfflineDevices))
            {
                _isOfflineMode = true;
                IsDeviceStateVisible = false;
                SetIsOnNetwork(false);
                SetIsSynchronized(false);
            }
            else if (_stateEvents.IsInMode(PMPreShowWorkflow.MatchAndSyncDevices))
            {
                _isMatchedDevicesMode = true;
                _isSyncDevicesMode = true;
            }
            RaiseDeviceStateChanged();
        }

        void setAllModesToFalse()
        {
            _isOfflineMode = false;
            _isMatchedDevicesMode = false;
            _isSyncDevicesMode = false;
        }


        /// <summary>
        /// Only the derived properties are re-read; no flag changes.
        /// </summary>
        public void Handle(IShowMatchedLEDsChangedMessage message)
        {
            RaiseDeviceStateChanged();
        }

        #endregion



        /// <summary>
        /// Audio routing changes likewise only trigger a re-read of the derived properties.
        /// </summary>
        public void Handle(RouteAudioChangedEvent message)
        {
            RaiseDeviceStateChanged();
        }
    }
}
