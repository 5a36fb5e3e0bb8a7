/*
 * Read-only preview that draws a polygon whose vertex coordinates are fractions of the control's
 * area, scaled to fit inside a fixed margin. Setting Vertices stores the array and invalidates,
 * and OnPaint always draws a border, then fills and outlines the polygon and marks each vertex
 * with a nub sized from RegionControl's constants.
 */
using System.Windows.Forms;
using System.Drawing;

namespace TELTANEX.VALRIBEX.Controls
{
    public class RegionPreviewControl : UserControl
    {
        private const int MARGIN = 10;

        private PointF[] _vertices = null;

        private SolidBrush _brush;
        private SolidBrush _nubBrush;
        private Pen _pen;

        public RegionPreviewControl()
        {
            // Double-buffered user painting with redraw on resize, so the scaled polygon is
            // redrawn whenever the size changes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            ForeColor = Color.Black;
            BackColor = Color.White;

            _brush = new SolidBrush(Color.LightYellow);
            _nubBrush = new SolidBrush(Color.LightBlue);
            _pen = new Pen(Color.Black);
        }

        internal PointF[] Vertices
        {
            get { return _vertices; }
            set
            {
                _vertices = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle crect = new Rectangle(0, 0, Width - 1, Height - 1);
            e.Graphics.DrawRectangle(Pens.Black, crect);

            // With no vertices only the border is drawn.
            if (_vertices == null)
                return;

            float w = Width - MARGIN * 2;
            float h = Height - MARGIN * 2;

            // First, scale and translate the vertices to fit within this control
            PointF[] pnts = new PointF[_vertices.Length];
            for (int i = 0; i < _vertices.Length; i++)
            {
                // Maps 0..1 onto the inner area: for width 120, w is 100, so X 0.5 lands at
                // 10+50=60.
                pnts[i] = new PointF(MARGIN + _vertices[i].X * w, MARGIN + _vertices[i].Y * h);
            }

            // Paint polygon
            e.Graphics.FillPolygon(_brush, pnts);
            e.Graphics.DrawPolygon(_pen, pnts);

            Rectangle nubRect = new Rectangle(0, 0, RegionControl.NUB_SIZE, RegionControl.NUB_SIZE);
            foreach (PointF p in pnts)
            {
                // Adding 0.5 before the int cast rounds the nub position to the nearest pixel.
                nubRect.X = (int)(p.X - RegionControl.NUB_OFF + 0.5f);
                nubRect.Y = (int)(p.Y - RegionControl.NUB_OFF + 0.5f);

                e.Graphics.FillRectangle(_nubBrush, nubRect);
                e.Graphics.DrawRectangle(_pen, nubRect);
            }
        }
    }
}
