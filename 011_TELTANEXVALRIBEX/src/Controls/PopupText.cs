using System.Drawing;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A small borderless text box over a widget for typing a value, started with the key the
    /// user pressed. Enter hands the text to the widget's SetSVValue and closes, unless the
    /// variable refused it; Escape or leaving the box closes without a change.
    /// </summary>
    public class PopupText : Form
    {
        private readonly TeltaNexSVControl _owner;
        private readonly TextBox _text = new TextBox();

        public PopupText(TeltaNexSVControl owner, string seed)
        {
            _owner = owner;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            _text.Text = seed;
            _text.Width = System.Math.Max(owner.Width, 60);
            Controls.Add(_text);
            ClientSize = _text.Size;
            Location = owner.PointToScreen(new Point(0, (owner.Height - _text.Height) / 2));
            _text.Leave += (s, e) => Close();
            Shown += (s, e) =>
            {
                _text.Focus();
                _text.SelectionStart = _text.Text.Length;
            };
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                Close();
            }
            else if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                _owner.ExceptionThrown = false;
                _owner.SetSVValue(_text.Text);
                if (_owner.ExceptionThrown)
                {
                    _text.SelectAll();
                }
                else
                {
                    Close();
                }
            }
            base.OnKeyDown(e);
        }
    }
}
