using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using System;
using System.Collections.Generic;

namespace Storage.Band
{
    /// <summary>
    /// Keep track of a DeviceKey and Channel
    /// Can be used as a key for a dictionary of bandpasses
    /// </summary>
    public class BandGroupIndex : IBandGroupIndex, IChannelData
    {
        public IVenueElementKey DeviceKey { get; private set; }

        public int ChannelNumber { get; private set; }
        
        // this is a dummy class to support IChannelData
        // but we dont want ever to have extra channels
        public bool HasLinkedChannels { get { return false; } }

        /// <summary>
        /// A new empty list each call, so changes by callers are discarded.
        /// </summary>
        public List<int> LinkedChannels { get { return new List<int>(); } }

        public BandGroupIndex(IChannelData c)
        {
            DeviceKey = c.DeviceKey;
            ChannelNumber = c.ChannelNumber;
        }

        public BandGroupIndex(IDeviceChannelData c)
        {
            DeviceKey = c.DeviceKey;
            ChannelNumber = c.ChannelNumber;
        }

        public BandGroupIndex(ChannelData c)
        {
            DeviceKey = c.DeviceKey;
            ChannelNumber = c.ChannelNumber;
        }

        public BandGroupIndex(IVenueElementKey deviceKey, int channel)
        {
            DeviceKey = deviceKey;
            ChannelNumber = channel;
        }

        public override bool Equals(object obj)
        {
            BandGroupIndex bgi = obj as BandGroupIndex;
            // Equal only when both device key and channel number match; a different type is never
            // equal.
            if (bgi != null && bgi.DeviceKey.Equals(this.DeviceKey)) return bgi.ChannelNumber.Equals(this.ChannelNumber);
            return false;
        }

        public override int GetHashCode()
        {
            // Equal keys give equal hashes, matching Equals; the channel is XORed into the device
            // hash.
            return DeviceKey.GetHashCode() ^ ChannelNumber;
        }

        public override string ToString()
        {
            // Shows the device address rather than the key, for readable log output.
            ushort monitorAddr = NodeCollectionManager.Instance.GetAddressFromKey(DeviceKey);
            return string.Format("Device {0} : Channel {1}", monitorAddr, ChannelNumber);
        }
    }
}
