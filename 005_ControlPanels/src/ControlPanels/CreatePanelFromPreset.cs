using System;
using System.Linq;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;

namespace ControlPanels
{
    /// <summary>
    /// Makes a custom panel, without widgets, to hold the presets a device holds for a panel that
    /// the venue does not have: it takes the presets' panel id and panel name (else one named after
    /// the device).
    /// </summary>
    public class CreatePanelFromPreset : IDisposable
    {
        private PresetCollection _presets;

        public CreatePanelFromPreset(PresetCollection presets)
        {
            _presets = presets;
        }

        public void CreatePanel(Node node)
        {
            PanelPreset first = _presets == null ? null : _presets.FirstOrDefault();
            if (first == null)
            {
                return;
            }
            var panel = new CustomControlPanel { FormId = first.PanelId, PanelPresets = _presets };
            panel.PanelNameWithUpdate = string.IsNullOrEmpty(first.PanelName) ? node.Name + " Panel" : first.PanelName;
            CustomPanelModel.Instance.AddCustomPanel(panel);
            TeltaNexStorage.IsDirty = true;
        }

        public void Dispose()
        {
            _presets = null;
        }
    }
}
