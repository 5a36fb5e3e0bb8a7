/*
 * Mediates the displayed state of the device at a node address. It handles mode entered and left,
 * matched-LED display changes and audio routing changes. It exposes LED type, enabled state, text,
 * state, color and visibility, keeps flags for showing matched and unmatched LEDs, and can clear a
 * flashing state.
 */
using System;
using System.Drawing;
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface IDeviceStateMediator
        : IHandleModeChanged<IModeEnteredMessage>,
        IHandleModeChanged<IModeLeftMessage>,
        IHandle<IShowMatchedLEDsChangedMessage>,
        IHandle<RouteAudioChangedEvent>,
        IDisposable
    {
        ushort NodeAddress { get; set; }
        bool IsShowingMatchedLEDs { get; set; }
        bool IsShowingUnmatchedLEDs { get; set; }

        DeviceStateLEDType DeviceStateLED { get; }
        DeviceStateEnabledType DeviceStateEnabled { get; }
        string DeviceStateText { get; }
        DeviceStateType DeviceState { get; }

        void ClearFlashingState();
        bool IsDeviceStateVisible { get; }
        Color DeviceStateColor { get; }
    }
}
