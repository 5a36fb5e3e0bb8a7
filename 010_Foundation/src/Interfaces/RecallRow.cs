/*
 * Settable row data: a preset index, its device list, and a master-preset flag.
 */
namespace Foundation.Interfaces
{
    using System.Collections.Generic;

    public interface RecallRow
    {
        int PresetIndex { get; set; }
        List<INode> Devices { get; set; }
        bool IsMasterPreset { get; set; }
    }
}
