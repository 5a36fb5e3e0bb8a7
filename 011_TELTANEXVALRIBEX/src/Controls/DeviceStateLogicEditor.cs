/*
 * Edits a DeviceStateLogic from the property grid in a modal dialog. The dialog lists the venue's
 * devices and the six standard conditions, with the old logic's picks checked, beside an editable
 * rule box. On OK a new logic is made as a copy of the old one through its XML form and then given
 * the checked devices, the checked conditions and the rule; the old object itself is not changed.
 * On any other result the value comes back as it was passed in, which may be null.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using Foundation.Interfaces;
    using global::Utilities;

    /// <summary>
    /// Property-grid editor of a DeviceStateLogic: a dialog where the devices of the venue, the
    /// conditions and the rule ("all", "one" or a share such as "50%") are picked. OK gives a new
    /// logic with the picks and the other settings of the old one; Cancel keeps the old one.
    /// </summary>
    public class DeviceStateLogicEditor : UITypeEditor
    {
        private static readonly string[] s_events =
        {
            DeviceStateLogic.OFFLINE_STR, DeviceStateLogic.ONLINE_STR, DeviceStateLogic.FAULT_STR,
            DeviceStateLogic.WARNING_STR, DeviceStateLogic.CLIP_STR, DeviceStateLogic.LOCATE_STR
        };

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var edSrv = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // A null value is edited as an empty logic, so the dialog opens with nothing checked.
            DeviceStateLogic old = value as DeviceStateLogic ?? new DeviceStateLogic();

            var aggregator = ServiceLocator.Instance.GetService<INodeAggregator>();
            // Without the aggregator service, only the old logic's own devices are listed.
            List<string> devices = aggregator == null ? new List<string>()
                : aggregator.Root.AllVenueDevices.OfType<INode>().Select(DeviceStateLogic.GetNodeString).ToList();
            // Devices the logic names that are not in the venue any more stay listed, so they can be taken off.
            devices.AddRange(old.Nodes.Where(n => !devices.Contains(n)));

            using (var form = new Form())
            {
                form.Text = "Device State Logic";
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.MinimizeBox = form.MaximizeBox = false;
                form.ClientSize = new Size(460, 300);

                var deviceList = new CheckedListBox { Bounds = new Rectangle(10, 10, 260, 240), CheckOnClick = true };
                foreach (string d in devices)
                {
                    deviceList.Items.Add(d, old.Nodes.Contains(d));
                }
                var eventList = new CheckedListBox { Bounds = new Rectangle(280, 10, 170, 200), CheckOnClick = true };
                // The standard conditions come first, followed by any other names the old logic
                // holds, so those can be kept or unchecked.
                foreach (string e in s_events.Concat(old.NodeEventList.Where(x => !s_events.Contains(x))))
                {
                    eventList.Items.Add(e, old.NodeEventList.Contains(e));
                }
                // The box is editable, so a share not in the list, such as "60%", can be typed in.
                var logic = new ComboBox { Bounds = new Rectangle(280, 220, 170, 21), Text = old.Logic };
                logic.Items.AddRange(new object[] { "all", "one", "25%", "50%", "75%" });

                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(290, 265, 75, 25) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(375, 265, 75, 25) };
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.Controls.AddRange(new Control[] { deviceList, eventList, logic, ok, cancel });

                // Shown through the grid's editor service when there is one, otherwise as a plain
                // modal dialog.
                DialogResult result = edSrv != null ? edSrv.ShowDialog(form) : form.ShowDialog();
                if (result != DialogResult.OK)
                {
                    return value;
                }

                var edited = new DeviceStateLogic();
                // The XML round trip carries over the sound, text and preset settings that the
                // dialog does not show.
                edited.FromXml(old.ToXml());
                edited.Nodes = deviceList.CheckedItems.Cast<string>().ToList();
                edited.NodeEventList = eventList.CheckedItems.Cast<string>().ToList();
                // A blank rule falls back to "all"; any other text is kept trimmed, and Evaluate
                // treats text it cannot parse as false.
                edited.Logic = string.IsNullOrWhiteSpace(logic.Text) ? "all" : logic.Text.Trim();
                return edited;
            }
        }
    }
}
