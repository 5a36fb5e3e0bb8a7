/*
 * Describes speaker preset data: a file, a preset model, a channel and a get-only list of SV data.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface ISpeakerPresetData
    {
        string File { get; set; }
        string PresetModel { get; set; }
        int Channel { get; set; }
        List<IPresetSVData> SVData { get; }
    }
}
