using System;

namespace ControlPanels
{
    /// <summary>
    /// Brings the panel presets up to date with a device whose settings were loaded.
    /// </summary>
    public interface IUpdatePanelPresets
    {
        void UpdatePanelPresetsFromDevice(UInt16 address);
    }
}
