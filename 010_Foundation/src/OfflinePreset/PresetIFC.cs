/*
 * Describes device presets as a list of names and a list of ushort IDs, plus a manager that
 * recalls and stores presets by number.
 */
using System.Collections.Generic;

namespace Foundation.OfflinePreset
{
    public interface IPreset
    {
        List<ushort> PresetNamesSvIDs { get; }
        List<string> PresetNames { get; }
        void UpdatePresetName(int presetNo, string newName);
    }

    public interface IDevicePresetManager
    {
        ushort CurrentPresetId { get; set; }
        void RecallPreset(int presetNo);
        void StorePreset(int presetNo);
        bool ChangedStatus { get; }
    }
}
