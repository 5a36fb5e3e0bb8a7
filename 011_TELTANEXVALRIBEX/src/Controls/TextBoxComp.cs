/*
 * Keeps one line of text with a caret and a selection anchor, and draws it with GDI+ into graphics
 * handed in by an owning control, clipped to the area inside a border of fixed width. The owner
 * calls DrawFast when painting and forwards its focus, mouse and key events; each handler updates
 * caret, anchor, focus or drag state and asks the owner to repaint. Positions map to x through
 * Measure on a shared 1x1 bitmap, and TextLeft scrolls wide text so the caret stays in view. Every
 * edit goes through Replace, which enforces MaxLength.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A one-line text editor without a window of its own: the owning widget forwards its focus,
    /// mouse and key events and has it draw into the widget's graphics inside a border.
    /// </summary>
    public class TextBoxComp
    {
        /// <summary>
        /// The typographic format has no padding, counts trailing spaces and never wraps, so a
        /// prefix ending in a space still measures wider than the prefix before it.
        /// </summary>
        private static readonly StringFormat s_format = MakeFormat();
        /// <summary>
        /// One measuring surface is shared by all instances; Measure locks it.
        /// </summary>
        private static readonly Graphics s_measure = Graphics.FromImage(new Bitmap(1, 1));

        private readonly Control _owner;
        private readonly int _border;
        private string _text = "";
        /// <summary>
        /// The selection lies between _caret and _anchor, and the caret may be on either side of
        /// the anchor.
        /// </summary>
        private int _caret;
        private int _anchor;
        private bool _focused;
        private bool _dragging;
        /// <summary>
        /// The pixel offset by which wide text is shifted left; it stays 0 while the text fits.
        /// </summary>
        private float _scroll;

        public TextBoxComp(Control owner, int border)
        {
            _owner = owner;
            _border = border;
            MaxLength = 32767;
            TextAlign = HorizontalAlignment.Center;
            Border3DStyle = Border3DStyle.Sunken;
            Font = Control.DefaultFont;
            ForeColor = Color.Black;
            BackColor = Color.White;
            IsWriteable = true;
        }

        public int Border
        {
            get { return _border; }
        }

        /// <summary>Setting the text leaves the caret at its end with nothing selected.</summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                ResetIndicators();
            }
        }

        public int MaxLength { get; set; }

        public HorizontalAlignment TextAlign { get; set; }

        public Font Font { get; set; }

        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }

        public Border3DStyle Border3DStyle { get; set; }

        public Size Size { get; set; }

        public bool Greyed { get; set; }

        public bool IsWriteable { get; set; }

        public bool DesignMode { get; set; }

        public int SelectionStart
        {
            get { return Math.Min(_caret, _anchor); }
            set
            {
                // Moving the start keeps the length and puts the caret at the far end: on "abcdef"
                // with a selection of 2, setting 1 gives anchor 1 and caret 3.
                int length = SelectionLength;
                _anchor = Clamp(value);
                _caret = Clamp(value + length);
            }
        }

        public int SelectionLength
        {
            get { return Math.Abs(_caret - _anchor); }
            set
            {
                // The length counts from the start; a negative value becomes 0 and the end is
                // clamped to the text, so on "abc" with start 1, a length of 5 puts the caret at
                // 3.
                _anchor = SelectionStart;
                _caret = Clamp(_anchor + Math.Max(0, value));
            }
        }

        public string SelectedText
        {
            get { return _text.Substring(SelectionStart, SelectionLength); }
        }

        /// <summary>Drops the selection and puts the caret after the last character.</summary>
        public void ResetIndicators()
        {
            _caret = _anchor = _text.Length;
            _scroll = 0;
            _dragging = false;
        }

        private bool Editable
        {
            get { return IsWriteable && !Greyed && !DesignMode; }
        }

        private Rectangle TextRect
        {
            // Neither the width nor the height can go below 0, even when the border is wider than
            // the control.
            get { return new Rectangle(_border, _border, Math.Max(0, Size.Width - 2 * _border), Math.Max(0, Size.Height - 2 * _border)); }
        }

        private int Clamp(int index)
        {
            return Math.Max(0, Math.Min(_text.Length, index));
        }

        private float Measure(int length)
        {
            if (length <= 0 || Font == null)
                return 0;
            lock (s_measure)
                return s_measure.MeasureString(_text.Substring(0, length), Font, PointF.Empty, s_format).Width;
        }

        /// <summary>The x where the text starts, given the alignment and the scroll that keeps the caret shown.</summary>
        private float TextLeft()
        {
            Rectangle r = TextRect;
            float width = Measure(_text.Length);
            // Scrolling applies only when the text is wider than the box.
            if (width > r.Width)
            {
                float caretX = Measure(_caret);
                // Example: with a box width of 100, caretX 150 and scroll 0, 150 > 100, so scroll
                // becomes 50 and the caret sits at the right edge; the clamp then keeps the scroll
                // between 0 and the text width minus 100.
                if (caretX - _scroll > r.Width)
                    _scroll = caretX - r.Width;
                else if (caretX < _scroll)
                    _scroll = caretX;
                _scroll = Math.Max(0, Math.Min(_scroll, width - r.Width));
                return r.Left - _scroll;
            }
            _scroll = 0;
            switch (TextAlign)
            {
                case HorizontalAlignment.Center:
                    // For a box at x 2 that is 100 wide and text 60 wide, the text starts at 2 +
                    // 20 = 22.
                    return r.Left + (r.Width - width) / 2;
                case HorizontalAlignment.Right:
                    return r.Right - width;
                default:
                    return r.Left;
            }
        }

        /// <summary>The character boundary nearest to x.</summary>
        public int IndexFromX(int x)
        {
            float left = TextLeft();
            float previous = 0;
            // Boundary i-1 is chosen when x lies left of the midpoint between the widths of the
            // first i-1 and the first i characters. For widths 10 and 20, x up to left+14 gives
            // i-1, while x from left+15 moves on to later boundaries.
            for (int i = 1; i <= _text.Length; i++)
            {
                float w = Measure(i);
                if (x < left + (previous + w) / 2)
                    return i - 1;
                previous = w;
            }
            return _text.Length;
        }

        public void DrawFast(Graphics g)
        {
            Rectangle r = TextRect;
            if (r.Width <= 0 || r.Height <= 0 || Font == null)
                return;
            // The caller's clip is saved and restored at the end, so the owner's later drawing is
            // not cut to the text box.
            Region clip = g.Clip;
            g.SetClip(r);
            float left = TextLeft();
            float top = r.Top + (r.Height - Font.GetHeight(g)) / 2;
            // The selection is highlighted only while focused.
            if (_focused && SelectionLength > 0)
            {
                float x0 = left + Measure(SelectionStart);
                float x1 = left + Measure(SelectionStart + SelectionLength);
                g.FillRectangle(SystemBrushes.Highlight, x0, top, x1 - x0, Font.GetHeight(g));
            }
            using (var brush = new SolidBrush(ForeColor))
                g.DrawString(_text, Font, brush, left, top, s_format);
            // The caret line is drawn only while focused and editable, and only with no selection.
            if (_focused && Editable && SelectionLength == 0)
            {
                float x = left + Measure(_caret);
                using (var pen = new Pen(ForeColor))
                    g.DrawLine(pen, x, top, x, top + Font.GetHeight(g));
            }
            g.Clip = clip;
        }

        public void OnEnter(EventArgs e)
        {
            // Gaining focus selects the whole text, with the caret at the end.
            _focused = true;
            _anchor = 0;
            _caret = _text.Length;
            Invalidate();
        }

        public void OnLeave(EventArgs e)
        {
            _focused = false;
            ResetIndicators();
            Invalidate();
        }

        public void OnMouseDown(MouseEventArgs e)
        {
            _focused = true;
            // A press collapses the selection at the clicked boundary and starts a drag that
            // OnMouseMove extends.
            _caret = _anchor = IndexFromX(e.X);
            _dragging = true;
            Invalidate();
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            if (!_dragging || e == null)
                return;
            _caret = IndexFromX(e.X);
            Invalidate();
        }

        public void OnMouseUp(MouseEventArgs e)
        {
            if (_dragging && e != null)
                _caret = IndexFromX(e.X);
            _dragging = false;
            Invalidate();
        }

        /// <summary>Selects the word under the pointer.</summary>
        public void OnMouseDoubleClick(MouseEventArgs e)
        {
            // The index is clamped to the last character so a double click past the end selects
            // the last word: in "ab cd" it gives 4, start walks back to 3 and end stops at 5,
            // selecting "cd".
            int i = Math.Min(IndexFromX(e.X), Math.Max(0, _text.Length - 1));
            int start = i, end = i;
            while (start > 0 && !char.IsWhiteSpace(_text[start - 1]))
                start--;
            while (end < _text.Length && !char.IsWhiteSpace(_text[end]))
                end++;
            _anchor = start;
            _caret = end;
            _dragging = false;
            Invalidate();
        }

        /// <summary>Types a character; Enter and Escape are left to the owner.</summary>
        public void OnKeyPress(KeyPressEventArgs e)
        {
            // While not editable no key is handled, Ctrl+C included.
            if (!Editable)
                return;
            switch (e.KeyChar)
            {
                // Backspace with no selection first widens the selection to the preceding
                // character, then removes it.
                case '\b':
                    if (SelectionLength == 0 && _caret > 0)
                        _anchor = _caret - 1;
                    Replace("");
                    break;
                // The control characters are Ctrl+A (1), Ctrl+C (3), Ctrl+V (22) and Ctrl+X (24).
                case (char)1:
                    _anchor = 0;
                    _caret = _text.Length;
                    break;
                case (char)3:
                    Copy();
                    break;
                case (char)22:
                    Paste();
                    break;
                case (char)24:
                    Cut();
                    break;
                default:
                    // Other control characters, such as Enter and Escape, return without setting
                    // Handled.
                    if (char.IsControl(e.KeyChar))
                        return;
                    Replace(e.KeyChar.ToString());
                    break;
            }
            e.Handled = true;
            Invalidate();
        }

        /// <summary>Moves the caret (Shift extends the selection) and deletes; true when the key was used.</summary>
        public bool ProcessDialogKey(Keys keyData)
        {
            bool shift = (keyData & Keys.Shift) == Keys.Shift;
            int target;
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                    // Without Shift, an existing selection collapses to its left end instead of
                    // moving the caret.
                    target = SelectionLength > 0 && !shift ? SelectionStart : _caret - 1;
                    break;
                case Keys.Right:
                    target = SelectionLength > 0 && !shift ? SelectionStart + SelectionLength : _caret + 1;
                    break;
                case Keys.Home:
                    target = 0;
                    break;
                case Keys.End:
                    target = _text.Length;
                    break;
                case Keys.Delete:
                    // Returning false leaves the key to the owner.
                    if (!Editable)
                        return false;
                    // Forward delete widens an empty selection to the next character.
                    if (SelectionLength == 0 && _caret < _text.Length)
                        _anchor = _caret + 1;
                    Replace("");
                    Invalidate();
                    return true;
                default:
                    return false;
            }
            // The clamp keeps Left at 0 and Right at the end in place.
            _caret = Clamp(target);
            if (!shift)
                _anchor = _caret;
            Invalidate();
            return true;
        }

        /// <summary>Adds the editing commands to the owner's context menu.</summary>
        public void SetupContextMenu(ContextMenuStrip menu)
        {
            // A separator is added only when the owner's menu already has items.
            if (menu.Items.Count > 0)
                menu.Items.Add(new ToolStripSeparator());
            AddItem(menu, "Cut", Editable && SelectionLength > 0, Cut);
            AddItem(menu, "Copy", SelectionLength > 0, Copy);
            AddItem(menu, "Paste", Editable && Clipboard.ContainsText(), Paste);
            AddItem(menu, "Delete", Editable && SelectionLength > 0, () => Replace(""));
            AddItem(menu, "Select All", _text.Length > 0, () => { _anchor = 0; _caret = _text.Length; });
        }

        private void AddItem(ContextMenuStrip menu, string text, bool enabled, Action action)
        {
            var item = new ToolStripMenuItem(text) { Enabled = enabled };
            item.Click += (s, e) => { action(); Invalidate(); };
            menu.Items.Add(item);
        }

        /// <summary>Puts text in place of the selection, cut to what MaxLength leaves room for.</summary>
        private void Replace(string insert)
        {
            int start = SelectionStart;
            string rest = _text.Remove(start, SelectionLength);
            // Example: with MaxLength 5, text "abcd" and no selection, pasting "xyz" leaves room
            // for 1, so the result is "abcdx".
            int room = Math.Max(0, MaxLength - rest.Length);
            if (insert.Length > room)
                insert = insert.Substring(0, room);
            _text = rest.Insert(start, insert);
            // The caret ends after the inserted text, with nothing selected.
            _caret = _anchor = start + insert.Length;
        }

        private void Copy()
        {
            if (SelectionLength > 0)
                Clipboard.SetText(SelectedText);
        }

        private void Cut()
        {
            if (SelectionLength > 0 && Editable)
            {
                Copy();
                Replace("");
            }
        }

        private void Paste()
        {
            if (Editable && Clipboard.ContainsText())
                Replace(Clipboard.GetText().Replace("\r", "").Replace("\n", " "));
        }

        private void Invalidate()
        {
            if (_owner != null)
                _owner.Invalidate();
        }

        private static StringFormat MakeFormat()
        {
            var format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            return format;
        }
    }
}
