using System.Linq;
using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// Recalls and lists the presets stored on devices. A device is named by a text that begins
    /// with its address ("12 : Amp : Class"); a preset by a text that begins with its 1-based slot
    /// number ("3: Main").
    /// </summary>
    public class DevicePresetManager : IDevicePreset
    {
        public DevicePresetManager()
        {
            // Registers this instance as the shared device preset provider; a later instance replaces it.
            Presets.DevicePreset = this;
        }

        public void RecallNodePreset(ushort nodeAddress, ushort presetIndex)
        {
            // Devices that hold no presets are left alone.
            IPresetParser device = NodeCollectionManager.Instance.GetNodeByAddress(nodeAddress) as IPresetParser;
            if (device != null)
            {
                device.RecallPresetFromPM(presetIndex);
            }
        }

        public void GetNodeAddressFromString(string text, out ushort nodeAddress)
        {
            nodeAddress = SystemFunction.ParseUShortFromString(text);
        }

        public string[] GetNodePresets(string device)
        {
            ushort address;
            GetNodeAddressFromString(device, out address);
            IPresetParser node = NodeCollectionManager.Instance.GetNodeByAddress(address) as IPresetParser;
            if (node == null)
            {
                return new string[0];
            }
            // Slot numbers are 1-based; a name already prefixed with its slot number is kept as is.
            return node.GetPresetNames().Select((name, idx) =>
                name.StartsWith((idx + 1) + ":") ? name : string.Format("{0}: {1}", idx + 1, name)).ToArray();
        }
    }
}
