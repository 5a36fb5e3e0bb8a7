/*
 * The property grid asks GetEditStyle how to edit, and gets a drop-down; it then calls EditValue,
 * which shows the text box under the property and returns its lines once the drop-down closes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Utilities
{
    /// <summary>
    /// Property-grid editor for a list of texts (string[]): a drop-down text box with one text a line.
    /// </summary>
    public class MultiUserTextEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var edSrv = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            // Without an editor service, whether for lack of a provider or because the provider
            // lacks one, the value comes back unchanged.
            if (edSrv == null)
                return value;

            // A value that is not a string array starts as an empty box.
            var textBox = new TextBox
            {
                Multiline = true,
                AcceptsReturn = true,
                ScrollBars = ScrollBars.Vertical,
                Height = 120,
                Lines = value as string[] ?? new string[0]
            };
            // DropDownControl blocks until the drop-down closes, so the lines read next are the
            // edited ones.
            edSrv.DropDownControl(textBox);
            return textBox.Lines;
        }
    }
}
