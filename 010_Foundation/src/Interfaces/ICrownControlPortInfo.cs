/*
 * Holds one control port's settings: an enable flag, mode and polarity as integers, an online
 * status timeout, a device preset range from min to max, and descriptors for the SV data in the
 * port.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface ICrownControlPortInfo
    {
        bool ControlPortEnable { get; set; }
        int ControlPortMode { get; set; }
        int ControlPortPolarity { get; set; }
        ushort OnlineStatusTimeout { get; set; }
        ushort DevicePresetMin { get; set; }
        ushort DevicePresetMax { get; set; }
        IEnumerable<ICrownControlPortInfoDescriptor> SVDataInControlPort { get; set; }
    }
}
