/*
 * Provides device state for devices that report no live state. Nearly every property returns a
 * fixed value and setters ignore their input, so the only real state is the enabled flag. The
 * constructor subscribes to the event aggregator and to three workflow modes. The mode entered and
 * left handlers then recompute that flag and raise a change notification. Dispose removes the same
 * four subscriptions.
 */
using System;
using System.Drawing;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;

namespace Venue
{
    public class NonHiQnetDeviceStateMediator : PropertyChangedBase, IDeviceStateMediator, IDisposable, IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>, IHandle<IShowMatchedLEDsChangedMessage>, IHandle<RouteAudioChangedEvent>
    {
        #region Fields

        private IEventAggregator _events;
        private IStateMachine _stateMachine;
        /// <summary>
        /// Starts as Online and changes only through the two mode handlers.
        /// </summary>
        private DeviceStateEnabledType _deviceState = DeviceStateEnabledType.Online;

        #endregion // Fields

        public NonHiQnetDeviceStateMediator(IEventAggregator events, IStateMachine stateMachine)
        {
            // Subscribing needs both collaborators, so a missing one fails here instead of at the
            // first message.
            if (events == null || stateMachine == null)
            {
                throw new ArgumentNullException("NonHiQnetDeviceStateMediator constructor");
            }

            _events = events;
            _stateMachine = stateMachine;

            _events.Subscribe(this);
            _stateMachine.Subscribe(this, MainWorkflow.Offline);
            _stateMachine.Subscribe(this, MainWorkflow.Online);
            _stateMachine.Subscribe(this, Foundation.Offline.Browse);
        }

        #region IDisposable Members

        public void Dispose()
        {
            _events.Unsubscribe(this);
            _stateMachine.Unsubscribe(this, MainWorkflow.Offline);
            _stateMachine.Unsubscribe(this, MainWorkflow.Online);
            _stateMachine.Unsubscribe(this, Foundation.Offline.Browse);
        }

        #endregion // IDisposable Members

        #region Properties

        /// <summary>
        /// These setters discard the value, so a bound view always reads 0 or false back.
        /// </summary>
        public ushort NodeAddress
        {
            get { return 0;  }
            set { }
        }

        public bool IsShowingMatchedLEDs
        {
            get { return false; }
            set { }
        }

        public bool IsShowingUnmatchedLEDs
        {
            get { return false; }
            set { }
        }

        public bool IsDeviceStateVisible
        {
            get { return false; }
        }

        public Color DeviceStateColor
        {
            get { return Color.Transparent; }
        }

        public DeviceStateLEDType DeviceStateLED
        {
            get { return DeviceStateLEDType.Off; }
        }

        public string DeviceStateText
        {
            get { return string.Empty; }
        }

        public DeviceStateType DeviceState
        {
            get { return DeviceStateType.Undefined; }
        }

        /// <summary>
        /// The one property backed by state; it is re-announced after every mode message.
        /// </summary>
        public DeviceStateEnabledType DeviceStateEnabled
        {
            get { return _deviceState; }
        }

        #endregion Properties

        #region Event Handlers

        /// <summary>
        /// The Offline check runs first and the Online check second, so when both modes are active
        /// the Online branch decides. For example, Online with Browse active gives Disabled, and
        /// Online alone gives Online. If neither mode is active, the flag keeps its previous value
        /// but the notification still fires.
        /// </summary>
        public void Handle(IModeEnteredMessage message)
        {
            if (_stateMachine.IsInMode(MainWorkflow.Offline))
            {
                _deviceState = DeviceStateEnabledType.Disabled;
            }

            if (_stateMachine.IsInMode(MainWorkflow.Online))
            {
                if (_stateMachine.IsInMode(Foundation.Offline.Browse))
                {
                    _deviceState = DeviceStateEnabledType.Disabled;
                }
                else
                {
                    _deviceState = DeviceStateEnabledType.Online;
                }
            }

            NotifyOfPropertyChange(() => DeviceStateEnabled);
        }

        /// <summary>
        /// Leaving Offline or Browse resets the flag to Online whatever other modes remain active.
        /// Leaving Online leaves the flag unchanged.
        /// </summary>
        public void Handle(IModeLeftMessage message)
        {
            if (message.CallingMode.Equals(MainWorkflow.Offline) || message.CallingMode.Equals(Foundation.Offline.Browse))
            {
                _deviceState = DeviceStateEnabledType.Online;
            }

            NotifyOfPropertyChange(() => DeviceStateEnabled);
        }

        #endregion // Event Handles

        #region IHandle<IShowMatchedLEDsChangedMessage>

        /// <summary>
        /// Has no effect, which matches IsShowingMatchedLEDs always reading false.
        /// </summary>
        public void Handle(IShowMatchedLEDsChangedMessage message)
        {
        }

        #endregion

        #region IDeviceStateMediator Members

        /// <summary>
        /// There is no flashing state here to clear.
        /// </summary>
        public void ClearFlashingState()
        {
        }

        #endregion

        #region IHandle<RouteAudioChangedEvent>

        public void Handle(RouteAudioChangedEvent message)
        {
        }

        #endregion
    }
}
