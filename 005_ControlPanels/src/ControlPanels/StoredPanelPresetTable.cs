/*
 * Keeps one lazily made table where each device address owns a preset collection, and the presets
 * read from that device are filed into it.
 */
using System.Collections.Generic;
using TELTANEX.VALRIBEX.Storage;

namespace ControlPanels
{
    /// <summary>
    /// The panel presets read from devices, kept by the address of the device each came from.
    /// </summary>
    public class StoredPanelPresetTable
    {
        private static StoredPanelPresetTable _instance;

        private readonly Dictionary<ushort, PresetCollection> _presets = new Dictionary<ushort, PresetCollection>();

        public static StoredPanelPresetTable Instance => _instance ?? (_instance = new StoredPanelPresetTable());

        public void AddExistingPreset(PanelPreset preset, Node node)
        {
            PresetCollection presets;
            // The first preset read from an address creates that address's collection.
            if (!_presets.TryGetValue(node.Address, out presets))
            {
                presets = new PresetCollection();
                _presets.Add(node.Address, presets);
            }
            // Removing before adding keeps one preset per panel id and number for each device, so
            // a preset read again takes the stored one's place.
            presets.Remove(presets.GetPreset(preset.PanelId, preset.Number));
            presets.Add(preset);
        }
    }
}
