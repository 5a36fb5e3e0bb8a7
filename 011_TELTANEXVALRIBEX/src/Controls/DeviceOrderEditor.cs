/*
 * Lets a property grid reorder or shorten a device frame's device list. EditValue copies the
 * property's devices into a list box and shows it as a drop-down with Up, Down and Remove buttons,
 * then waits until the drop-down closes. It reads the list back in its shown order and writes it
 * to the property only when it differs from the copy. The same property object is returned either
 * way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls.XType;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Property-grid editor of a device frame's devices: a drop-down list in which devices are
    /// moved up or down or removed. A changed order goes back to the frame when the list closes.
    /// </summary>
    public class DeviceOrderEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var edSrv = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            var property = value as DeviceOrderProperty;
            if (edSrv == null || property == null)
                return value;

            // Kept as a snapshot to compare against once the drop-down closes.
            var devices = new List<INameAndAddress>(property.Devices);
            var list = new ListBox { Dock = DockStyle.Fill, DisplayMember = "FormattedName" };
            list.Items.AddRange(devices.ToArray());
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(Button("Up", (s, e) => Move(list, -1)));
            buttons.Controls.Add(Button("Down", (s, e) => Move(list, 1)));
            buttons.Controls.Add(Button("Remove", (s, e) =>
            {
                if (list.SelectedIndex >= 0)
                    list.Items.RemoveAt(list.SelectedIndex);
            }));
            var panel = new Panel { Height = 150 };
            panel.Controls.Add(list);
            // The list is added before the button row, so the bottom dock is laid out first and
            // the filling list takes only the space above it.
            panel.Controls.Add(buttons);

            // Blocks until the drop-down closes; the button clicks act on the list in the
            // meantime.
            edSrv.DropDownControl(panel);

            var edited = new List<INameAndAddress>();
            foreach (INameAndAddress device in list.Items)
                edited.Add(device);
            // Compared element by element with default equality, so a list that was opened and
            // left alone is not written back.
            if (!edited.SequenceEqual(devices))
                property.Devices = edited.AsReadOnly();
            return value;
        }

        private static Button Button(string text, EventHandler onClick)
        {
            var button = new Button { Text = text, Width = 60 };
            button.Click += onClick;
            return button;
        }

        private static void Move(ListBox list, int step)
        {
            int index = list.SelectedIndex;
            int target = index + step;
            // A move out of range does nothing: Up on index 0 gives target -1, Down on the last of
            // 4 items gives target 4, equal to Count, and no selection gives index -1.
            if (index < 0 || target < 0 || target >= list.Items.Count)
                return;
            object item = list.Items[index];
            list.Items.RemoveAt(index);
            list.Items.Insert(target, item);
            // Reselecting the moved item lets repeated clicks keep moving it.
            list.SelectedIndex = target;
        }
    }
}
