/*
 * Holds a device's name and key for use as source data. The name can be changed later, but the key
 * is set only by the constructor.
 */
using Foundation.Interfaces;

namespace PMComponents
{
    public class SourceData
    {
        public string                       Name           { get; set; }
        public ushort                       DeviceID       { get; private set; }
        public IVenueElementKey             DeviceKey      { get; private set; }

        public SourceData(string deviceName, IVenueElementKey deviceKey)
        {
            this.Name           = deviceName;

            this.DeviceKey      = deviceKey;
        }
    }
}
