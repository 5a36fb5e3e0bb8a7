/*
 * Draws a numeric value box with two arrow triangles in a 14-pixel strip at its right, and turns
 * left presses on that strip into value bumps. A press picks the direction from which half of the
 * control the pointer is in, bumps once, shows the popup value and starts the delay timer.
 * Releasing the button stops both timers and clears both bump flags. Painting, Draw and value
 * changes all end in DrawFast.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A value box with up and down arrows at its right: the upper half of the arrows bumps the
    /// value up, the lower half down, and holding repeats; a typed number opens value entry.
    /// </summary>
    [TeltaNexControl]
    [Description("Spinner")]
    [ToolboxName("Spinner")]
    public class TeltaNexSpinner : TeltaNexContinuousControl, IDrawFastControl
    {
        private const int ArrowWidth = 14;

        public TeltaNexSpinner()
        {
            _controlType = eControlCompatibility.Numeric;
            _SupportedMorphTypes = new System.Type[] { typeof(TeltaNexSliderH), typeof(TeltaNexSliderV), typeof(TeltaNexPot), typeof(TeltaNexTextBox) };
            Size = new Size(80, 24);
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            // The timers must exist before any press, since OnMouseDown starts m_BumpDelay and
            // OnMouseUp stops both.
            InitializeBumpTimers();
            HelpLink = "Spinner.htm";
        }

        public override string HappyClassName
        {
            get { return "Spinner"; }
        }

        private Rectangle ArrowRect
        {
            // The strip spans the full height at the right edge; on the default 80x24 control it
            // covers x 66 to 79.
            get { return new Rectangle(Width - ArrowWidth, 0, ArrowWidth, Height); }
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            // The text area leaves out the arrow strip, so the value centres in the remaining
            // width.
            Rectangle text = new Rectangle(0, 0, Width - ArrowWidth, Height);
            Color fore = Greyed ? AdjustColor(ForeColor, greyMatrix) : ForeColor;
            // In design mode the fixed text "0.0" is drawn instead of SVString.
            TextRenderer.DrawText(dc, DesignMode ? "0.0" : SVString, Font, text, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            Rectangle a = ArrowRect;
            // The triangles sit 4 pixels apart around the middle: for height 24, mid is 12, the up
            // triangle's base is at y 10 with its tip at 2, and the down triangle's base is at 14
            // with its tip at 22.
            int mid = a.Top + a.Height / 2;
            using (var brush = new SolidBrush(fore))
            {
                dc.FillPolygon(brush, new[] { new Point(a.Left + 2, mid - 2), new Point(a.Right - 2, mid - 2), new Point(a.Left + a.Width / 2, a.Top + 2) });
                dc.FillPolygon(brush, new[] { new Point(a.Left + 2, mid + 2), new Point(a.Right - 2, mid + 2), new Point(a.Left + a.Width / 2, a.Bottom - 2) });
            }
            dc.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
            if (SeeFocus && Focused)
                ControlPaint.DrawFocusRectangle(dc, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (DesignMode || !IsWriteable || e.Button != MouseButtons.Left || !ArrowRect.Contains(e.Location))
                return;
            Focus();
            // With height 24, y 0 to 11 bumps up and y 12 to 23 bumps down; exactly one flag is
            // set.
            m_BumpUpDown = e.Y < Height / 2;
            m_BumpDnDown = !m_BumpUpDown;
            BumpControl(m_BumpUpDown ? 1.0 : -1.0);
            TempDisplayPopupValue();
            m_BumpDelay.Start();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Both timers are stopped because the release may come during the delay or during the
            // repeat.
            m_BumpDelay.Stop();
            m_BumpRepeat.Stop();
            m_BumpUpDown = false;
            m_BumpDnDown = false;
        }

        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            base.StateVariableValueChanged(obj, svid);
            InvalidateEx();
        }
    }
}
