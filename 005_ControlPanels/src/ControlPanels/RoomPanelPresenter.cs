using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using PMShell.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// The panels of the venue's rooms (virtual device 4), each found by its FormId, with their
    /// presets and names. Nothing in this program makes room panels, so it holds none and every
    /// lookup finds nothing.
    /// </summary>
    public class RoomPanelPresenter : IRoomPanelPresenter, IProvideCCPData
    {
        private static RoomPanelPresenter _instance;

        private readonly Dictionary<FormId, TeltaNexFormBase> _panels = new Dictionary<FormId, TeltaNexFormBase>();

        private RoomPanelPresenter()
        {
            Presets.RoomPanels = this;
        }

        public static RoomPanelPresenter Instance => _instance ?? (_instance = new RoomPanelPresenter());

        public List<FormId> PanelIds
        {
            get { return new List<FormId>(_panels.Keys); }
        }

        public TeltaNexFormBase GetPanel(FormId panelId)
        {
            TeltaNexFormBase panel = null;
            if (panelId != null)
            {
                _panels.TryGetValue(panelId, out panel);
            }
            return panel;
        }

        /// <summary>The window of a room panel; null for an id no room panel has.</summary>
        public FormProxy GetRoomPanelFormProxy(FormId formId)
        {
            TeltaNexFormBase panel = GetPanel(formId);
            return panel == null ? null : new FormProxy(panel, formId, new FormsAvailable(1), FormTypes.StdForm);
        }

        public PresetCollection GetPanelPresetCollection(FormId panelId)
        {
            TeltaNexFormBase panel = GetPanel(panelId);
            return panel == null ? null : panel.PanelPresets;
        }

        public PresetCollection GetPresetCollection(FormId panelId)
        {
            return GetPanelPresetCollection(panelId);
        }

        public PanelPreset GetPanelPreset(FormId panelId, int presetNumber)
        {
            PresetCollection presets = GetPanelPresetCollection(panelId);
            return presets == null ? null : presets.GetPreset(panelId, presetNumber);
        }

        /// <summary>The preset takes the place of its panel's preset of that number.</summary>
        public void UpdatePanelPreset(PanelPreset preset)
        {
            PresetCollection presets = GetPanelPresetCollection(preset.PanelId);
            if (presets != null)
            {
                presets.Remove(presets.GetPreset(preset.PanelId, preset.Number));
                presets.Add(preset);
            }
        }

        public List<string> GetNamesOfPanelsWithPresets()
        {
            return _panels.Values.Where(p => p.PanelPresets.Count > 0).Select(p => p.Name).ToList();
        }

        public FormId PanelIdFromName(string panelName)
        {
            return _panels.Where(kvp => kvp.Value.Name == panelName).Select(kvp => kvp.Key).FirstOrDefault();
        }

        public string PanelNameFromId(FormId panelId)
        {
            TeltaNexFormBase panel = GetPanel(panelId);
            return panel == null ? string.Empty : panel.Name;
        }

        public string[] GetCustomPanelNames()
        {
            return _panels.Values.Select(p => p.Name).ToArray();
        }
    }
}
