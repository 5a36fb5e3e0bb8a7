using System.Collections.Generic;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// One output channel of an amplifier in a rack, as its rack circuit keeps it.
    /// </summary>
    public class ChannelData : IChannelData
    {
        public ChannelData(IVenueElementKey deviceKey, Channel channel)
            : this(deviceKey, channel.Number)
        {
        }

        public ChannelData(IVenueElementKey deviceKey, int channelNumber)
        {
            DeviceKey = deviceKey;
            ChannelNumber = channelNumber;
            LinkedChannels = new List<int>();
        }

        public IVenueElementKey DeviceKey { get; private set; }

        public int ChannelNumber { get; private set; }

        public List<int> LinkedChannels { get; private set; }

        public bool HasLinkedChannels
        {
            get { return LinkedChannels.Count > 0; }
        }
    }
}
