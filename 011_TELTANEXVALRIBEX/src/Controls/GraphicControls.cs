/*
 * Draws simple shapes as panel controls. The abstract base holds the pen colour and width,
 * repaints when either changes, and routes both Draw and OnPaint through DrawFast. DrawFast paints
 * the background, turns on anti-aliasing, makes a pen and hands it to the subclass's DrawShape.
 * Each subclass decides only the shape inside ShapeBounds, and the rectangle and ellipse fill with
 * their own colour before drawing the outline.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Base of the panel's drawn shapes (lines, rectangles, ellipses): a pen colour and width,
    /// and the shape drawn inside the control's bounds.
    /// </summary>
    public abstract class GraphicShapeControl : TeltaNexControl, IDrawFastControl
    {
        private Color m_lineColor = Color.Black;
        private int m_lineWidth = 1;

        protected GraphicShapeControl()
        {
            // Transparent back colour support is switched on before BackColor is set to
            // Transparent, because WinForms rejects a transparent back colour without it.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            Size = new Size(60, 60);
        }

        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Line Color")]
        public Color LineColor
        {
            get { return m_lineColor; }
            set
            {
                m_lineColor = value;
                InvalidateEx();
            }
        }

        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Line Width")]
        [DefaultValue(1)]
        public int LineWidth
        {
            get { return m_lineWidth; }
            set
            {
                // Widths below 1 are raised to 1, so 0 or a negative width draws a one-pixel line.
                m_lineWidth = value < 1 ? 1 : value;
                InvalidateEx();
            }
        }

        /// <summary>The bounds the shape is drawn in: the client area less half the pen width.</summary>
        protected RectangleF ShapeBounds
        {
            get
            {
                float h = m_lineWidth / 2f;
                // The pen is centred on the path, so insetting by half its width keeps the stroke
                // inside the control: a width of 4 on a 60 by 60 control gives a box at (2, 2)
                // sized 56 by 56.
                return new RectangleF(h, h, Width - m_lineWidth, Height - m_lineWidth);
            }
        }

        protected abstract void DrawShape(Graphics dc, Pen pen);

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            dc.SmoothingMode = SmoothingMode.AntiAlias;
            // The pen is made for each paint and disposed as soon as the shape is drawn.
            using (var pen = new Pen(m_lineColor, m_lineWidth))
                DrawShape(dc, pen);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }

    /// <summary>A straight line from the top-left to the bottom-right corner of its bounds.</summary>
    [TeltaNexControl]
    [Description("Straight Line")]
    [ToolboxName("Straight Line")]
    public class StraightLine : GraphicShapeControl
    {
        public StraightLine()
        {
            HelpLink = "StraightLine.htm";
        }

        public override string HappyClassName
        {
            get { return "Straight Line"; }
        }

        protected override void DrawShape(Graphics dc, Pen pen)
        {
            RectangleF r = ShapeBounds;
            // The line runs corner to corner of the inset box, so it always falls from left to
            // right.
            dc.DrawLine(pen, r.Left, r.Top, r.Right, r.Bottom);
        }
    }

    /// <summary>A curved line (a quarter ellipse arc) from the bottom-left to the top-right corner of its bounds.</summary>
    [TeltaNexControl]
    [Description("Curved Line")]
    [ToolboxName("Curved Line")]
    public class CurvedLine : GraphicShapeControl
    {
        public CurvedLine()
        {
            HelpLink = "CurvedLine.htm";
        }

        public override string HappyClassName
        {
            get { return "Curved Line"; }
        }

        protected override void DrawShape(Graphics dc, Pen pen)
        {
            RectangleF r = ShapeBounds;
            // The curve starts at the bottom left and ends at the top right, with both control
            // points at the top-left corner, so it bows toward that corner.
            dc.DrawBezier(pen, r.Left, r.Bottom, r.Left, r.Top, r.Left, r.Top, r.Right, r.Top);
        }
    }

    /// <summary>A rectangle filling its bounds, outlined and optionally filled.</summary>
    [TeltaNexControl]
    [Description("Rectangle")]
    [ToolboxName("Rectangle")]
    public class RectangleGC : GraphicShapeControl
    {
        public RectangleGC()
        {
            HelpLink = "Rectangle.htm";
        }

        public override string HappyClassName
        {
            get { return "Rectangle"; }
        }

        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Fill Color")]
        public Color FillColor { get; set; } = Color.Transparent;

        protected override void DrawShape(Graphics dc, Pen pen)
        {
            RectangleF r = ShapeBounds;
            // The fill is painted before the outline, so the outline covers the fill's edges; the
            // default transparent colour leaves the background showing.
            using (var brush = new SolidBrush(FillColor))
                dc.FillRectangle(brush, r);
            dc.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
        }
    }

    /// <summary>An ellipse (a circle in a square) filling its bounds, outlined and optionally filled.</summary>
    [TeltaNexControl]
    [Description("Ellipse")]
    [ToolboxName("Ellipse")]
    public class EllipseGC : GraphicShapeControl
    {
        public EllipseGC()
        {
            HelpLink = "Ellipse.htm";
        }

        public override string HappyClassName
        {
            get { return "Ellipse"; }
        }

        [Category("\t\t\t\t\tAppearance")]
        [DisplayName("Fill Color")]
        public Color FillColor { get; set; } = Color.Transparent;

        protected override void DrawShape(Graphics dc, Pen pen)
        {
            RectangleF r = ShapeBounds;
            using (var brush = new SolidBrush(FillColor))
                dc.FillEllipse(brush, r);
            dc.DrawEllipse(pen, r);
        }
    }
}
