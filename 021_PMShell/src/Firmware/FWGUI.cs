// Stands in for the firmware update tool, which is not part of these sources: it lists the
// installed update bundles and sends nothing to a device.
namespace FirmwareUpdateGUI
{
    using System.Linq;
    using System.Windows.Forms;
    using FirmwareUpdate;

    /// <summary>
    /// The firmware update tool's window, a legacy screen as the tools ribbon shows it.
    /// </summary>
    public class FWGUI : Utilities.LegacyScreen
    {
        public FWGUI()
        {
            Text = "Firmware Update";
            var bundles = new ListBox { Dock = DockStyle.Fill };
            foreach (var bundle in FirmwareUpdateBundle.FirmwareUpdate.GetBundleInfos())
            {
                bundles.Items.Add(bundle.productClassIds + " " + bundle.version);
            }
            if (bundles.Items.Count == 0)
            {
                bundles.Items.Add("No firmware update bundles are installed.");
            }
            Controls.Add(bundles);
        }
    }
}
