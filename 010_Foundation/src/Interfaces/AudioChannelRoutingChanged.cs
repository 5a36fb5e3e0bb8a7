using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Raised by an audio channel when it is routed or unrouted; the sender is the channel.
    /// </summary>
    public class AudioChannelRoutingChanged : EventArgs
    {
    }
}
