/*
 * Holds the mutable state of one device check, shared between GetDeviceSyncInfo and the
 * CheckDeviceState that owns it.
 */
using Foundation.Interfaces;

namespace NetworkSynchronization
{
    public class DeviceStateAttributes
    {
        public INode StorageNode { get; set; }
        public IDetectedNode Device { get; set; }
        public DeviceStateEnum DeviceState { get; set; }
        public bool DefaultConfigCreated { get; set; }
    }
}
