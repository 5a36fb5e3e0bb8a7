using Foundation;
using Foundation.Interfaces;

namespace Explorer
{
    /// <summary>
    /// An entry of a Crown device's preset group: running it recalls its preset on the device.
    /// </summary>
    public class RecallCrownDevicePresetFunction : ISVFunction
    {
        private readonly INodeAggregator _ncm;

        public RecallCrownDevicePresetFunction(string name, IVenueElementKey deviceKey, ushort presetNumber, INodeAggregator ncm)
        {
            Name = name;
            DeviceKey = deviceKey;
            PresetNumber = presetNumber;
            _ncm = ncm;
        }

        public string Name { get; private set; }
        public IVenueElementKey DeviceKey { get; private set; }
        public ushort PresetNumber { get; private set; }

        /// <summary>
        /// Recalls the preset on the device, if the device is still in the venue.
        /// </summary>
        public void Execute()
        {
            var device = _ncm.GetByElementKey(DeviceKey) as ICrownBaseNode;
            if (device != null)
            {
                device.RecallPreset(PresetNumber);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
