/*
 * Keeps a scrollable list's state for a widget that has no child list window. The owner passes in
 * its mouse, wheel and key events and calls DrawFast to paint, while this class tracks the first
 * visible row, the hovered row and any scroll-thumb drag. Row clicks and navigation keys do not
 * change the selection here directly; they go through the owner's SelectedIndex, so the owner sees
 * every choice. Scrolling repaints by invalidating the owner when it is a Control. The owner must
 * set Size before row counts, hit tests and drawing give useful results.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A list of items without a window of its own: the owning widget forwards its mouse and key
    /// events and has it draw the rows, the selection and a scroll bar when the rows overflow.
    /// A choice goes to the owner's SelectedIndex, which sets it back here.
    /// </summary>
    public class ListBoxComp
    {
        /// <summary>
        /// One wheel notch scrolls this many rows, upward when the wheel's Delta is positive.
        /// </summary>
        private const int WheelRows = 3;

        private readonly IHProHasListBoxComp _owner;
        private readonly int _border;
        private readonly int _scrollWidth;
        private List<DiscreteItem> _items = new List<DiscreteItem>();
        /// <summary>
        /// -1 means no row is selected; the Items and SelectedIndex setters keep it inside the item
        /// range.
        /// </summary>
        private int _selectedIndex = -1;
        /// <summary>
        /// Index of the first row drawn; every change to it is clamped to 0..MaxTopIndex.
        /// </summary>
        private int _topIndex;
        /// <summary>
        /// Row under the pointer, or -1; it is only drawn when MouseHoverHighlight is set.
        /// </summary>
        private int _hoverIndex = -1;
        private bool _thumbDrag;
        /// <summary>
        /// How far below the thumb's top the pointer was when the drag began, so the thumb keeps
        /// its grip point instead of jumping to the pointer.
        /// </summary>
        private int _thumbDragOffset;

        public ListBoxComp(IHProHasListBoxComp owner, int border, int scrollWidth)
        {
            _owner = owner;
            _border = border;
            _scrollWidth = scrollWidth;
            Font = Control.DefaultFont;
            ForeColor = Color.Black;
            BackColor = Color.White;
        }

        public bool MouseHoverHighlight { get; set; }

        public Font Font { get; set; }

        public Color ForeColor { get; set; }

        public Color BackColor { get; set; }

        public Size Size { get; set; }

        public List<DiscreteItem> Items
        {
            get { return _items; }
            set
            {
                // Null becomes an empty list. The given list itself is kept, not copied, so later
                // changes to it show in this list.
                _items = value ?? new List<DiscreteItem>();
                if (_selectedIndex >= _items.Count)
                    _selectedIndex = -1;
                // Fewer items can lower MaxTopIndex, so the top row is clamped again: with 6
                // visible rows, going from 20 items scrolled to row 14 down to 10 items moves the
                // top to row 4.
                _topIndex = Math.Max(0, Math.Min(_topIndex, MaxTopIndex));
            }
        }

        /// <summary>The selected row (-1 for none); setting it scrolls the row into view.</summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Out-of-range values clear the selection: with 5 items, both 7 and -3 give -1.
                _selectedIndex = value >= 0 && value < _items.Count ? value : -1;
                EnsureVisible(_selectedIndex);
            }
        }

        public int TopIndex
        {
            get { return _topIndex; }
        }

        public int ItemHeight
        {
            // Rows are two pixels taller than the font, so a 13-pixel font gives 15-pixel rows.
            get { return (Font != null ? Font.Height : Control.DefaultFont.Height) + 2; }
        }

        public int VisibleRows
        {
            // Counts whole rows only, and never fewer than one: a height of 100 with border 2 and
            // 15-pixel rows gives 96 / 15 = 6.
            get { return Math.Max(1, (Size.Height - 2 * _border) / ItemHeight); }
        }

        private bool HasScrollBar
        {
            get { return _items.Count > VisibleRows; }
        }

        private int MaxTopIndex
        {
            // The last top row that still fills the view: 20 items with 6 visible rows give 14.
            get { return Math.Max(0, _items.Count - VisibleRows); }
        }

        private Rectangle RowsRect
        {
            get
            {
                // The rows give up the scroll bar's width only while the bar is shown.
                int width = Size.Width - 2 * _border - (HasScrollBar ? _scrollWidth : 0);
                return new Rectangle(_border, _border, Math.Max(0, width), Math.Max(0, Size.Height - 2 * _border));
            }
        }

        private Rectangle ScrollRect
        {
            get { return new Rectangle(Size.Width - _border - _scrollWidth, _border, _scrollWidth, Math.Max(0, Size.Height - 2 * _border)); }
        }

        private Rectangle ThumbRect
        {
            get
            {
                Rectangle track = ScrollRect;
                // The thumb's height is the visible share of the track, but never less than the
                // bar's width: a 96-pixel track showing 6 of 20 rows gives 28.
                int height = Math.Max(_scrollWidth, track.Height * VisibleRows / Math.Max(1, _items.Count));
                // The thumb's travel is spread over the scroll range: top row 7 of 14 places the
                // thumb (96 - 28) * 7 / 14 = 34 pixels down.
                int top = MaxTopIndex == 0 ? 0 : (track.Height - height) * _topIndex / MaxTopIndex;
                return new Rectangle(track.X, track.Y + top, track.Width, height);
            }
        }

        private void EnsureVisible(int index)
        {
            if (index < 0)
                return;
            // Scrolls only as far as needed: with 6 rows and the top at 0, index 9 sets the top to
            // 4, so rows 4 to 9 show.
            if (index < _topIndex)
                _topIndex = index;
            else if (index >= _topIndex + VisibleRows)
                _topIndex = index - VisibleRows + 1;
            _topIndex = Math.Max(0, Math.Min(_topIndex, MaxTopIndex));
        }

        /// <summary>The row at the point, or -1 where there is none.</summary>
        public int IndexFromPoint(Point p)
        {
            Rectangle rows = RowsRect;
            if (!rows.Contains(p))
                return -1;
            // Integer division picks the row; a point below the last item returns -1.
            int index = _topIndex + (p.Y - rows.Y) / ItemHeight;
            return index < _items.Count ? index : -1;
        }

        public void DrawFast(Graphics g, Color selectedColor)
        {
            Rectangle rows = RowsRect;
            int height = ItemHeight;
            using (var text = new SolidBrush(ForeColor))
            using (var selected = new SolidBrush(selectedColor))
            using (var hover = new SolidBrush(Color.FromArgb(64, selectedColor)))
            {
                for (int i = _topIndex; i < _items.Count && i < _topIndex + VisibleRows; i++)
                {
                    var row = new Rectangle(rows.X, rows.Y + (i - _topIndex) * height, rows.Width, height);
                    // The selected row is filled with selectedColor and its text drawn in
                    // BackColor, so it reads inverted; a hovered row gets a light fill with alpha
                    // 64.
                    if (i == _selectedIndex)
                        g.FillRectangle(selected, row);
                    else if (MouseHoverHighlight && i == _hoverIndex)
                        g.FillRectangle(hover, row);
                    string label = _items[i] != null ? _items[i].Label : "";
                    TextRenderer.DrawText(g, label, Font, row, i == _selectedIndex ? BackColor : ForeColor,
                        TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                }
            }
            if (HasScrollBar)
            {
                Rectangle track = ScrollRect;
                using (var back = new SolidBrush(ControlPaint.Dark(BackColor, 0.05f)))
                    g.FillRectangle(back, track);
                Rectangle thumb = ThumbRect;
                // The thumb is inset two pixels at the sides and one pixel at the ends inside the
                // track.
                g.FillRectangle(SystemBrushes.ControlDark, thumb.X + 2, thumb.Y + 1, thumb.Width - 4, thumb.Height - 2);
            }
        }

        public void OnMouseDown(MouseEventArgs e)
        {
            if (HasScrollBar && ScrollRect.Contains(e.Location))
            {
                Rectangle thumb = ThumbRect;
                if (thumb.Contains(e.Location))
                {
                    _thumbDrag = true;
                    _thumbDragOffset = e.Y - thumb.Y;
                }
                else
                {
                    // A click in the track outside the thumb pages a full view toward the click.
                    Scroll(e.Y < thumb.Y ? -VisibleRows : VisibleRows);
                }
                return;
            }
            int index = IndexFromPoint(e.Location);
            // A click in the empty space below the last row selects nothing.
            if (index >= 0)
                _owner.SelectedIndex = index;
        }

        public void OnMouseUp(MouseEventArgs e)
        {
            _thumbDrag = false;
        }

        public void OnMouseMove(MouseEventArgs e)
        {
            if (_thumbDrag)
            {
                Rectangle track = ScrollRect;
                int travel = track.Height - ThumbRect.Height;
                // The inverse of ThumbRect: with 68 pixels of travel and MaxTopIndex 14, a thumb
                // top 34 pixels into the track maps to row 7.
                if (travel > 0)
                    SetTop((int)Math.Round((double)(e.Y - _thumbDragOffset - track.Y) * MaxTopIndex / travel));
                return;
            }
            int hover = IndexFromPoint(e.Location);
            if (hover != _hoverIndex)
            {
                _hoverIndex = hover;
                // Hover changes repaint only when highlighting is on, since nothing drawn depends
                // on them otherwise.
                if (MouseHoverHighlight)
                    Invalidate();
            }
        }

        public void OnMouseWheel(MouseEventArgs e)
        {
            Scroll(-Math.Sign(e.Delta) * WheelRows);
        }

        /// <summary>Up, Down, Page Up, Page Down, Home and End move the selection; true when the key was used.</summary>
        public bool ProcessDialogKey(Keys keyData)
        {
            // With no items, every key is left to the owner.
            if (_items.Count == 0)
                return false;
            int index;
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                    index = _selectedIndex - 1;
                    break;
                case Keys.Down:
                    index = _selectedIndex + 1;
                    break;
                case Keys.PageUp:
                    index = _selectedIndex - VisibleRows;
                    break;
                case Keys.PageDown:
                    index = _selectedIndex + VisibleRows;
                    break;
                case Keys.Home:
                    index = 0;
                    break;
                case Keys.End:
                    index = _items.Count - 1;
                    break;
                default:
                    return false;
            }
            // Clamping makes Up with no selection (-1 - 1 = -2) select row 0, and makes Page Down
            // near the end stop on the last row.
            index = Math.Max(0, Math.Min(_items.Count - 1, index));
            if (index != _selectedIndex)
                _owner.SelectedIndex = index;
            // The key counts as used even when the selection is already at an end, so it is not
            // passed on.
            return true;
        }

        private void Scroll(int rows)
        {
            SetTop(_topIndex + rows);
        }

        private void SetTop(int top)
        {
            top = Math.Max(0, Math.Min(top, MaxTopIndex));
            // Repaints only when the top row actually moves, so scrolling past either end does
            // nothing.
            if (top != _topIndex)
            {
                _topIndex = top;
                Invalidate();
            }
        }

        private void Invalidate()
        {
            // Owners that are not Controls get no repaint from scrolling.
            var control = _owner as Control;
            if (control != null)
                control.Invalidate();
        }
    }
}
