/*
 * Two modal keypad forms that hand back typed text through IKeyPad.Value once they close. In the
 * numeric keypad, each key button appends its text to one text box, and OK closes the dialog only
 * when IsNumber accepts that text. The text keypad closes with OK whatever was typed.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Foundation;

namespace TELTANEX.VALRIBEX.Controls.Keypad
{
    /// <summary>
    /// A touch keypad for a number: digit, sign, decimal point and back-space keys over a text
    /// box, with the parameter's range shown above. OK is taken only for a number.
    /// </summary>
    public class TeltaNexNumericKeyPad : Form, IKeyPad
    {
        private readonly TextBox _text = new TextBox();

        /// <param name="isBuddy">The variable works independently of its buddy set.</param>
        public TeltaNexNumericKeyPad(string value, eSvUnits units, string min, string max, bool isBuddy)
        {
            // isBuddy changes only the caption.
            Text = isBuddy ? "Enter Value (independent)" : "Enter Value";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(244, 268);
            // min and max are shown as given and are not checked against what is typed.
            var range = new Label { Text = min + " to " + max + (units == eSvUnits.NoUnits ? "" : " (" + units + ")"), Location = new Point(8, 6), AutoSize = true };
            _text.Text = value;
            _text.SetBounds(8, 26, 228, 24);
            Controls.Add(range);
            Controls.Add(_text);
            // The decimal key uses the current culture's separator, the same culture IsNumber
            // parses with, so a typed fraction passes the OK check.
            string[] keys = { "7", "8", "9", "4", "5", "6", "1", "2", "3", "-", "0", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator };
            for (int i = 0; i < keys.Length; i++)
            {
                string key = keys[i];
                // The keys form a grid of three columns 58 px apart and rows 44 px apart. For
                // example, "0" (i = 10) lands in column 1, row 3, at (66, 188).
                var b = new Button { Text = key, Bounds = new Rectangle(8 + (i % 3) * 58, 56 + (i / 3) * 44, 54, 40) };
                // key is a fresh local in each pass, so each button appends its own text and not
                // the last key's.
                b.Click += (s, e) => _text.AppendText(key);
                Controls.Add(b);
            }
            var back = new Button { Text = "<-", Bounds = new Rectangle(182, 56, 54, 40) };
            // On an empty box back-space does nothing.
            back.Click += (s, e) => { if (_text.Text.Length > 0) _text.Text = _text.Text.Substring(0, _text.Text.Length - 1); };
            var ok = new Button { Text = "OK", Bounds = new Rectangle(182, 100, 54, 84) };
            // The OK button has no DialogResult of its own, so both a click and Enter (through
            // AcceptButton) pass this check. Without a number the dialog stays open.
            ok.Click += (s, e) => { if (IsNumber(_text.Text)) DialogResult = DialogResult.OK; };
            var cancel = new Button { Text = "Cancel", Bounds = new Rectangle(182, 188, 54, 40), DialogResult = DialogResult.Cancel };
            Controls.Add(back);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Value
        {
            get { return _text.Text; }
        }

        /// <summary>Whether a text is a number (in the user's form), with or without a unit after it.</summary>
        public static bool IsNumber(string text)
        {
            // Only the first space-separated word is parsed, so "12.5 dB" checks "12.5". Null or
            // blank text fails.
            string number = (text ?? "").Trim().Split(' ')[0];
            double d;
            return double.TryParse(number, NumberStyles.Float, CultureInfo.CurrentCulture, out d);
        }
    }

    /// <summary>A keypad for text: a text box with OK and Cancel.</summary>
    public class TeltaNexAlphaNumKeypad : Form, IKeyPad
    {
        private readonly TextBox _text = new TextBox();

        public TeltaNexAlphaNumKeypad(string value)
        {
            Text = "Enter Text";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(320, 72);
            _text.Text = value;
            _text.SetBounds(8, 8, 304, 24);
            // OK closes at once, so empty text is accepted too.
            var ok = new Button { Text = "OK", Bounds = new Rectangle(156, 40, 75, 26), DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Bounds = new Rectangle(237, 40, 75, 26), DialogResult = DialogResult.Cancel };
            Controls.Add(_text);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Value
        {
            get { return _text.Text; }
        }
    }
}
