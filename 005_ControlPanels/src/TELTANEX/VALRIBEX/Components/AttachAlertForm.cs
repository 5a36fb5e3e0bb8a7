/*
 * Shows a control's AlertString in a fixed-size modal dialog: a read-only text box that scrolls
 * vertically, and a single OK button.
 */
using System.Drawing;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Controls;

namespace TELTANEX.VALRIBEX.Components
{
    /// <summary>
    /// Shows why the selected panel control is not attached to its parameters.
    /// </summary>
    public class AttachAlertForm : Form
    {
        public AttachAlertForm(IControlAttachMode control)
        {
            Text = "Alert Info";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 180);

            // A null AlertString shows as an empty box.
            var text = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Bounds = new Rectangle(10, 10, 340, 125),
                Text = control.AlertString ?? string.Empty
            };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(275, 145, 75, 25) };
            // OK is both the accept and the cancel button, so Enter and Escape both close the
            // dialog with DialogResult.OK.
            AcceptButton = ok;
            CancelButton = ok;
            Controls.AddRange(new Control[] { text, ok });
        }
    }
}
