/*
 * Computes the display state of a network switch (state, text, LED mode, enabled mode and color)
 * by looking its current situation up in SwitchStateTable. The constructor hooks the switch's
 * online event, the event aggregator and six workflow modes, and Dispose undoes the same
 * registrations. Mode messages rebuild the mode flags in ModeChange, and the online event updates
 * the network and matched flags; both then re-announce every derived property. Those properties
 * cache nothing: each read rescans the table and takes the first row that fits. LED display
 * choices live in the shared DeviceLEDState instance, not in this object.
 */
using System.Drawing;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Utilities;
using Is = Foundation.Online;
using Om = Foundation.Offline;
using StateTbl = Venue.SwitchStateTable;
using MwfState = Foundation.MainWorkflow;

namespace Venue
{
    public class NetworkSwitchStateMediator : PropertyChangedBase
            {
                private readonly IEventAggregator _events;
                private readonly IStateMachine _stateMachine;
                private readonly INodeAggregator _ncm;
                private readonly INetworkSwitchMonitor _switchMonitor;

                private bool _isMatched;
                private IGenericSwitch _networkSwitch;
                private bool _isOnNetwork;
                /// <summary>
                /// Written only by SetAllModesToFalse and ModeChange. More than one can be true at
                /// once, since offline RouteAudio sets both _isOfflineMode and _isRouteAudioMode.
                /// </summary>
                private bool _isOfflineMode, _isMatchedDevicesMode, _isRunVenueMode, _isRouteAudioMode;
                /// <summary>
                /// Starts false and is set true only when the switch goes offline during
                /// LoadSilverlightData, so until then DeviceStateColor reads Transparent.
                /// </summary>
                private bool _isDeviceStateVisible;
                /// <summary>
                /// Records that the switch dropped off the network. Table rows use it to tell a
                /// lost switch from one never seen.
                /// </summary>
                private bool _wasOnNetwork;
                private string _ipAddress = "127.0.0.1";

                public NetworkSwitchStateMediator(
                    IVenueDevice networkSwitch,
                    INodeAggregator nodeAggregator,
                    IEventAggregator events,
                    IStateMachine stateEvents,
                    ProductInfoCollection prodInfo,
                    INetworkSwitchMonitor switchMonitor)
                {
                    GuardClause.Confirm("NetworkSwitchStateMediator", networkSwitch, nodeAggregator, events, stateEvents, prodInfo, switchMonitor);

                    // A device that is not an IGenericSwitch leaves _networkSwitch null, and
                    // Dispose then skips it.
                    var networkSwitch1 = networkSwitch as IGenericSwitch;
                    if (networkSwitch1 != null)
                    {
                        _networkSwitch = networkSwitch1;
                        _networkSwitch.SwitchOnlineStatusChanged += NetworkSwitch_SwitchOnlineStatusChanged;
                    }

                    _stateMachine = stateEvents;
                    _events = events;
                    _ncm = nodeAggregator;
                    _switchMonitor = switchMonitor;
                    _events.Subscribe(this);

                    // Registers for the same six modes that ModeChange tests. Dispose unsubscribes
                    // each one, so a mode added or removed here must change there too.
                    _stateMachine.Subscribe(this, MwfState.LoadSilverlightData);
                    _stateMachine.Subscribe(this, MwfState.Offline);
                    _stateMachine.Subscribe(this, Om.RouteAudio);
                    _stateMachine.Subscribe(this, Is.ActivateDevices);
                    _stateMachine.Subscribe(this, Is.RunVenue);
                    _stateMachine.Subscribe(this, Is.RouteAudio);
                }

                public void Dispose()
                {
                    if (_networkSwitch != null)
                    {
                        _networkSwitch.SwitchOnlineStatusChanged -= NetworkSwitch_SwitchOnlineStatusChanged;
                    }
                    _events.Unsubscribe(this);

                    _stateMachine.Unsubscribe(this, MwfState.LoadSilverlightData);
                    _stateMachine.Unsubscribe(this, MwfState.Offline);
                    _stateMachine.Unsubscribe(this, Om.RouteAudio);
                    _stateMachine.Unsubscribe(this, Is.ActivateDevices);
                    _stateMachine.Unsubscribe(this, Is.RunVenue);
                    _stateMachine.Unsubscribe(this, Is.RouteAudio);
                }
        public string IPAddress
        {
            get { return _ipAddress; }
            set
            {
                _ipAddress = value;
                this.NotifyOfPropertyChange(() => DeviceStateLED);
            }
        }

        /// <summary>
        /// Always reads zero, and the setter discards its value.
        /// </summary>
        public ushort NodeAddress
        {
            get { return 0; }
            set {}
        }
        /// <summary>
        /// Reads and writes the shared DeviceLEDState instance, so every mediator sees the same
        /// value. The setter notifies only on a real change, then refreshes all derived properties,
        /// because row choice and the LED result depend on this flag.
        /// </summary>
        public bool IsShowingMatchedLEDs
        {
            get
            {
                return DeviceLEDState.Instance.IsShowingMatchedLEDs;
            }
            set
            {
                if (DeviceLEDState.Instance.IsShowingMatchedLEDs != value)
                {
                    DeviceLEDState.Instance.IsShowingMatchedLEDs = value;
                    this.NotifyOfPropertyChange(() => IsShowingMatchedLEDs);
                    NotifyOFSwitchStateChanged();
                }
            }
        }

        public bool IsShowingUnmatchedLEDs
        {
            get
            {
                return DeviceLEDState.Instance.IsShowingUnmatchedLEDs;
            }
            set
            {
                if (DeviceLEDState.Instance.IsShowingUnmatchedLEDs != value)
                {
                    DeviceLEDState.Instance.IsShowingUnmatchedLEDs = value;
                    this.NotifyOfPropertyChange(() => IsShowingUnmatchedLEDs);
                    NotifyOFSwitchStateChanged();
                }
            }
        }


        /// <summary>
        /// Returns the first row of SwitchStateTable, in array order, whose conditions all fit the
        /// current fields, so earlier rows win. For example, in RunVenue mode a switch that is
        /// online and matched gives the RunVenue row with empty text and Enabled. When nothing
        /// fits, as in online RouteAudio mode, where no row names that mode, a fresh default row is
        /// returned.
        /// </summary>
        private DeviceStateMediatorRow SwitchStateRow
        {
            get
            {
                foreach (var row in StateTbl.StateTable)
                {
                    if (IsSwitchStateMatch(row))
                    {
                        return row;
                    }
                }

                return DefaultRow;
            }
        }

        /// <summary>
        /// Built anew on each read, so DeviceStateLED can write into it without affecting later
        /// reads. Its state is None, and its enabled value and color keep their defaults.
        /// </summary>
        private DeviceStateMediatorRow DefaultRow
        {
            get
            {
                return new DeviceStateMediatorRow
                {
                    DeviceState = DeviceStateType.None,
                    DeviceStateText = string.Empty,
                    DeviceStateLED = DeviceStateLEDType.Off
                };
            }
        }

        public bool IsDeviceStateVisible
        {
            get { return _isDeviceStateVisible; }
            private set
            {
                _isDeviceStateVisible = value;
                this.NotifyOfPropertyChange(() => IsDeviceStateVisible);
            }
        }

        public Color DeviceStateColor
        {
            get
            {
                var color = SwitchStateRow.DeviceStateColor;

                return !IsDeviceStateVisible ? Color.Transparent : color;
            }
        }

        public DeviceStateLEDType DeviceStateLED
        {
            get
            {
                // The row's own LED value is never returned; it is overwritten from _isMatched and
                // the shared LED flags. For example, an unmatched switch with
                // IsShowingUnmatchedLEDs true gives ShowUnMatched even when the row lists Off. The
                // write lands on the row object itself, which for a table match is the shared
                // SwitchStateTable entry.
                var row = SwitchStateRow;
                if ( _isMatched)
                {
                    if (IsShowingMatchedLEDs)
                    {
                        row.DeviceStateLED = DeviceStateLEDType.ShowMatched;
                    }
                    else
                    {
                        row.DeviceStateLED = DeviceStateLEDType.Off;
                    }
                }
                else if (IsShowingUnmatchedLEDs)
                {
                    row.DeviceStateLED = DeviceStateLEDType.ShowUnMatched;
                }
                else
                {
                    row.DeviceStateLED = DeviceStateLEDType.Off;
                }

                return row.DeviceStateLED;
            }
        }

        public string DeviceStateText
        {
            get { return SwitchStateRow.DeviceStateText; }
        }

        public DeviceStateType DeviceState
        {
            get { return SwitchStateRow.DeviceState; }
        }

        public DeviceStateEnabledType DeviceStateEnabled
        {
            get { return SwitchStateRow.DeviceStateEnabled; }
        }

        /// <summary>
        /// Entering or leaving any mode rebuilds every mode flag from the state machine's current
        /// modes; the message itself is not read.
        /// </summary>
        public void Handle(IModeEnteredMessage message)
        {
            ModeChange();
        }

        public void Handle(IModeLeftMessage message)
        {
            ModeChange();
        }

        public void Handle(IShowMatchedLEDsChangedMessage message)
        {
            NotifyOFSwitchStateChanged();
        }

        /// <summary>
        /// Clearing _wasOnNetwork makes the RunVenue row that flashes DarkRed stop matching, so the
        /// plain OFFLINE row applies instead. It notifies only if that flag actually changed, and
        /// the state is hidden in every case.
        /// </summary>
        public void ClearFlashingState()
        {
            var notify = false;
            if (_wasOnNetwork)
            {
                _wasOnNetwork = false;
                notify = true;
            }

            if (notify)
            {
                NotifyOFSwitchStateChanged();
            }

            IsDeviceStateVisible = false;
        }

        public void Handle(RouteAudioChangedEvent message)
        {
            // for switch, do nothing
        }

        /// <summary>
        /// Online marks the switch both on the network and matched, so this handler never leaves it
        /// online and unmatched. Offline clears both flags and shows the state only while
        /// LoadSilverlightData is active. Either way every derived property is re-announced.
        /// </summary>
        private void NetworkSwitch_SwitchOnlineStatusChanged(IGenericSwitch networkSwitch, bool isOnline)
        {
            if (isOnline)
            {
                SetIsOnNetwork(isOnline);
                if (!_isMatched.Equals(isOnline))
                {
                    _isMatched = isOnline; // go ahead and Match the Switch                    
                }
            }
            else
            {
                SetIsOnNetwork(false);
                _isMatched = false;

                if (_stateMachine.IsInMode(MwfState.LoadSilverlightData))
                {
                    IsDeviceStateVisible = true;
                }
                else
                {
                    IsDeviceStateVisible = false;
                }

            }

            NotifyOFSwitchStateChanged();
        }

        /// <summary>
        /// A row fits when each condition it sets equals the matching field, and a null condition
        /// accepts any value. Only these nine conditions are examined; IsSynchronized,
        /// WasSynchronized, IsSyncDevicesMode, IsConflict and NodeCheck on a row are ignored here.
        /// </summary>
        private bool IsSwitchStateMatch(DeviceStateMediatorRow row)
        {
            return
                ((null == row.IsOfflineMode || row.IsOfflineMode == _isOfflineMode) &&
                 (null == row.IsMatchedDevicesMode || row.IsMatchedDevicesMode == _isMatchedDevicesMode) &&
                 (null == row.IsRunVenueMode || row.IsRunVenueMode == _isRunVenueMode) &&
                 (null == row.IsRouteAudioMode || row.IsRouteAudioMode == _isRouteAudioMode) &&
                 (null == row.IsShowingMatchedLEDs || row.IsShowingMatchedLEDs == IsShowingMatchedLEDs) &&
                 (null == row.IsShowingUnmatchedLEDs || row.IsShowingUnmatchedLEDs == IsShowingUnmatchedLEDs) &&
                 (null == row.IsOnNetwork || row.IsOnNetwork == _isOnNetwork) &&
                 (null == row.WasOnNetwork || row.WasOnNetwork == _wasOnNetwork) &&
                 (null == row.IsMatched || row.IsMatched != null && row.IsMatched.Value == _isMatched));
        }

        /// <summary>
        /// Only an on-to-off transition sets _wasOnNetwork; going online clears it, and off-to-off
        /// leaves it as it was. For example, true then false gives true; a further false keeps it
        /// true; a later true clears it.
        /// </summary>
        private void SetIsOnNetwork(bool p)
        {
            if (_isOnNetwork && !p)
            {
                _wasOnNetwork = true;
            }
            _isOnNetwork = p;
            if (_isOnNetwork)
            {
                _wasOnNetwork = false;
            }
        }

        /// <summary>
        /// Flags are cleared first, so a mode that has been left cannot stay set. Offline takes
        /// precedence over the online modes. Among the online modes, ActivateDevices is tested
        /// before RunVenue, then RouteAudio. Only the offline branch hides the state.
        /// </summary>
        private void ModeChange()
        {
            SetAllModesToFalse();

            if (_stateMachine.IsInMode(MwfState.Offline))
            {
                _isOfflineMode = true;
                IsDeviceStateVisible = false;
                if (_stateMachine.IsInMode(Om.RouteAudio))
                {
                    _isRouteAudioMode = true;
                }
            }
            else if (_stateMachine.IsInMode(Is.ActivateDevices))
            {
                _isMatchedDevicesMode = true;
            }
            else if (_stateMachine.IsInMode(Is.RunVenue))
            {
                _isRunVenueMode = true;
            }
            else if (_stateMachine.IsInMode(Is.RouteAudio))
            {
                _isRouteAudioMode = true;
            }

            NotifyOFSwitchStateChanged();
        }

        private void SetAllModesToFalse()
        {
            _isOfflineMode = false;
            _isRouteAudioMode = false;
            _isRunVenueMode = false;
            _isMatchedDevicesMode = false;
        }

        /// <summary>
        /// Each derived property is computed from the table on read, and any flag can change which
        /// row matches, so all of them are re-announced together.
        /// </summary>
        private void NotifyOFSwitchStateChanged()
        {
            this.NotifyOfPropertyChange(() => IsShowingMatchedLEDs);
            this.NotifyOfPropertyChange(() => IsShowingUnmatchedLEDs);
            this.NotifyOfPropertyChange(() => DeviceStateLED);
            this.NotifyOfPropertyChange(() => DeviceStateText);
            this.NotifyOfPropertyChange(() => DeviceStateEnabled);
            this.NotifyOfPropertyChange(() => DeviceState);
            this.NotifyOfPropertyChange(() => DeviceStateColor);
        }
    }
}
