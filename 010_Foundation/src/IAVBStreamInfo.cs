/*
 * Describes an AVB stream's channels, mode, names and talker stream; StreamIDWithType and IsTPS
 * are read-only and the rest are settable.
 */
using System.Collections.Generic;

namespace Foundation
{
    public interface IAVBStreamInfo
    {
        List<ChannelInfo> Channels { get; set; }
        ushort NumberOfChannels { get; set; }
        AvbStreamMode StreamMode { get; set; }
        string StreamName { get; set; }
        string StreamIDWithType { get; }
        object TalkerStream { get; set; }
        string DeviceName { get; set; }
        bool IsTPS { get; }
    }
}
