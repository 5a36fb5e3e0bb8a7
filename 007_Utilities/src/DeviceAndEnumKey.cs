using System.Collections.Generic;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Names the screen of one kind of thing tied to a device, e.g. a device's touch screen.
    /// Two keys are equal when device and kind are, so a screen manager finds an open screen again.
    /// </summary>
    public class DeviceAndEnumKey : IDeviceAndEnumKey
    {
        public DeviceAndEnumKey(IVenueElementKey deviceKey)
            : this(deviceKey, default(AssortedThingsThatCanAssociateWithADevice))
        {
        }

        public DeviceAndEnumKey(IVenueElementKey deviceKey, AssortedThingsThatCanAssociateWithADevice enumKey)
        {
            DeviceKey = deviceKey;
            EnumKey = enumKey;
        }

        public IVenueElementKey DeviceKey { get; private set; }

        public AssortedThingsThatCanAssociateWithADevice EnumKey { get; private set; }

        /// <summary>
        /// The device key and the kind, so a partial key of the device alone finds all its screens.
        /// </summary>
        public HashSet<object> Keys
        {
            get { return new HashSet<object> { DeviceKey, EnumKey }; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as DeviceAndEnumKey;
            return other != null && Equals(DeviceKey, other.DeviceKey) && EnumKey == other.EnumKey;
        }

        public override int GetHashCode()
        {
            return (DeviceKey == null ? 0 : DeviceKey.GetHashCode()) ^ EnumKey.GetHashCode();
        }
    }
}
