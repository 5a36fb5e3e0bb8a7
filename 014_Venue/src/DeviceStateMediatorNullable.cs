/*
 * Stands in wherever an IDeviceStateMediator is needed but no device is bound. Every getter
 * returns a fixed default, every setter and handler does nothing, and no state or subscriptions
 * are kept.
 */
using System;
using Foundation;
using Caliburn.Micro;
using Foundation.Interfaces;
using Utilities;
using Foundation.Events;

namespace Venue
{
    public class DeviceStateMediatorNullable : IDeviceStateMediator,
        IHandleModeChanged<IModeEnteredMessage>, IHandleModeChanged<IModeLeftMessage>, IHandle<IShowMatchedLEDsChangedMessage>, IHandle<RouteAudioChangedEvent>
    {

        /// <summary>
        /// The setter discards the value, so reading NodeAddress back always gives 0.
        /// </summary>
        public ushort NodeAddress { get { return 0; } set { } }
        public bool IsShowingMatchedLEDs { get { return false; } set { } }
        public bool IsShowingUnmatchedLEDs { get { return false; } set { } }
        public DeviceStateLEDType DeviceStateLED { get { return new DeviceStateLEDType(); } }
        public String DeviceStateText { get { return String.Empty; } }
        public DeviceStateType DeviceState { get { return new DeviceStateType(); } }
        public void Dispose() { }
        public void Handle(IModeEnteredMessage message) { }
        public void Handle(IModeLeftMessage message) { }
        public void Handle(IShowMatchedLEDsChangedMessage message) { }
        public DeviceStateEnabledType DeviceStateEnabled { get { return new DeviceStateEnabledType(); } }
        public void ClearFlashingState() { }
        /// <summary>
        /// Always false, which is consistent with DeviceStateColor returning Transparent.
        /// </summary>
        public bool IsDeviceStateVisible { get { return false; } }

        public System.Drawing.Color DeviceStateColor
        {
            get { return System.Drawing.Color.Transparent ; }
        }

        public void Handle(RouteAudioChangedEvent message)
        { }
    }
}
