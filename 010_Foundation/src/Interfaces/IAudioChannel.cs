/*
 * An audio channel with a Guid key, a settable name, number and device name, and a RoutingChanged
 * event carrying AudioChannelRoutingChanged data.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IAudioChannel
    {
        Guid Key { get; }
        string Name { get; set; }
        int ChannelNumber { get; set; }
        object Parent { get; }
        string DeviceName { get; set; }
        event EventHandler<AudioChannelRoutingChanged> RoutingChanged;
    }
}
