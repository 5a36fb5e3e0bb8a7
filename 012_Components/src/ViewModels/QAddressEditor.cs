/*
 * Opens a modal WinForms dialog with a grid that has one row per state variable item of the view
 * model. Only the address column is editable; the class ID and SV ID columns are read-only. When
 * the dialog closes with OK, each row's address text is written to the item at the same index. The
 * list is then assigned back to the view model. Any other value, or closing the dialog without OK,
 * returns the value with nothing changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Foundation.Interfaces;

namespace Components.ViewModels
{
    /// <summary>
    /// Property-grid editor that opens a modal dialog listing the parameters attached to the
    /// control; the device addresses can be changed there, and on OK the parameters are attached
    /// again at their new addresses.
    /// </summary>
    public class QAddressEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var viewModel = value as QMultiParameterViewModel;
            if (viewModel == null)
            {
                return value;
            }
            // The list is a new instance holding the same item objects, so the final assignment
            // gives the setter a different list from the one it was read from.
            var items = new List<IStateVariableItem>(viewModel.StateVariableItems);
            using (var form = new Form { Text = "Addresses", Width = 420, Height = 300, StartPosition = FormStartPosition.CenterParent })
            {
                // Users can neither add nor delete rows, so the row count stays equal to
                // items.Count and row i always matches items[i] in the write-back loop.
                var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
                grid.Columns.Add("Address", "Address");
                grid.Columns.Add("ClassID", "Class ID");
                grid.Columns.Add("SVID", "SV ID");
                grid.Columns[1].ReadOnly = true;
                grid.Columns[2].ReadOnly = true;
                foreach (var item in items)
                {
                    grid.Rows.Add(item.ObjectAddrStr, item.svClassID, item.svID);
                }
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(grid);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                // Closing through the window's close box gives Cancel, so the addresses stay as
                // they were.
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return value;
                }
                for (int i = 0; i < items.Count; i++)
                {
                    // Convert.ToString turns a cleared cell (null) into an empty string rather
                    // than null.
                    items[i].ObjectAddrStr = Convert.ToString(grid.Rows[i].Cells[0].Value);
                }
            }
            viewModel.StateVariableItems = items;
            // The same object is returned, so the property grid keeps the instance it passed in.
            return value;
        }
    }
}
