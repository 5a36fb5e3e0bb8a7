namespace EQGraphControl
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using TELTANEX.VALRIBEX.Graphs;

    /// <summary>
    /// One band of a channel on an EQ graph. Its Location is the plot origin and its Size the
    /// plot size; it draws its response into the graph's Graphics through the graph's
    /// frequency/gain scales.
    /// </summary>
    public abstract class EQCurve : GraphControl
    {
        private bool _active = true;
        private bool _isSelected;
        private bool _isVisible = true;
        private bool _isFilterUsed = true;
        private Color _color = Color.White;

        protected EQCurve()
        {
            IsWriteable = true;
            DrawBlockLabel = true;
        }

        protected EQCurve(EQCurve curve) : this()
        {
            BandNumber = curve.BandNumber;
            ChannelNumber = curve.ChannelNumber;
            CurveIndex = curve.CurveIndex;
            CurveLabel = curve.CurveLabel;
            _color = curve._color;
            _active = curve._active;
            _isVisible = curve._isVisible;
            _isFilterUsed = curve._isFilterUsed;
            IsWriteable = curve.IsWriteable;
            DrawBlockLabel = curve.DrawBlockLabel;
            ParentGraph = curve.ParentGraph;
            ParentChannel = curve.ParentChannel;
            Location = curve.Location;
            Size = curve.Size;
        }

        [Browsable(false)]
        public EQGraph ParentGraph { get; set; }

        [Browsable(false)]
        public EQChannel ParentChannel { get; set; }

        public int BandNumber { get; set; }

        public int ChannelNumber { get; set; }

        public int CurveIndex { get; set; }

        public string CurveLabel { get; set; }

        public Color Color
        {
            get { return _color; }
            set { _color = value; Changed(); }
        }

        public bool Active
        {
            get { return _active; }
            set { _active = value; Changed(); }
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; Changed(); }
        }

        /// <summary>Whether the band is in use; an unused band rests on the 0 dB line.</summary>
        public bool IsFilterUsed
        {
            get { return _isFilterUsed; }
            set { _isFilterUsed = value; Changed(); }
        }

        /// <summary>False for a read-only band: dragging leaves it as it is.</summary>
        public bool IsWriteable { get; set; }

        public bool DrawBlockLabel { get; set; }

        /// <summary>A band is drawn (with its nubs, label and block) when visible and in use.</summary>
        [Browsable(false)]
        public bool IsWorthDrawing
        {
            get { return _isVisible && _isFilterUsed; }
        }

        /// <summary>The band's gain in dB at the given frequency.</summary>
        public abstract double ComputeGainDB(double freq);

        public virtual void DrawNubs(Graphics g)
        {
        }

        public virtual void DrawLabels(Graphics g)
        {
        }

        /// <summary>Tests whether the plot point is over a nub; latch makes it the one dragged.</summary>
        public virtual bool PointOnNubs(int x, int y, bool latch)
        {
            return false;
        }

        /// <summary>Moves the latched nub to the plot point.</summary>
        public virtual void Drag(int x, int y)
        {
        }

        /// <summary>Returns the band to flat.</summary>
        public virtual void ResetCurve()
        {
        }

        /// <summary>Pixels to the next sample worth taking from x.</summary>
        public virtual int ComputeSampleDelta(int x)
        {
            return ParentGraph != null ? ParentGraph.SampleRate : 1;
        }

        /// <summary>The plot y of the band's response at plot column x.</summary>
        protected float CurveY(float x)
        {
            double gain = _isFilterUsed ? ComputeGainDB(ParentGraph.ConvertXToFreq(x)) : 0.0;
            return ParentGraph.ConvertGainToY(gain);
        }

        /// <summary>Whether the plot point lies within a few pixels of the drawn response.</summary>
        public virtual bool PointOnCurve(int x, int y)
        {
            if (ParentGraph == null || !IsWorthDrawing || x < 0 || x > ParentGraph.GraphWidth)
                return false;
            return Math.Abs(CurveY(x) - y) <= 3;
        }

        public override void Draw(Graphics g)
        {
            if (ParentGraph == null || !IsWorthDrawing)
                return;
            PointF[] points = ResponsePoints(Location, ParentGraph.GraphWidth, ComputeSampleDelta, CurveY);
            using (var pen = new Pen(_active ? _color : Color.Gray, _isSelected ? 2f : 1f))
            {
                pen.LineJoin = LineJoin.Round;
                g.DrawLines(pen, points);
            }
        }

        /// <summary>
        /// The points of a response over a plot of the given width: a sample every
        /// sampleDelta(x) columns and one at the right edge, shifted by the plot origin.
        /// </summary>
        public static PointF[] ResponsePoints(Point origin, int width, Func<int, int> sampleDelta, Func<float, float> curveY)
        {
            var points = new System.Collections.Generic.List<PointF>();
            for (int x = 0; x < width; x += Math.Max(1, sampleDelta(x)))
                points.Add(new PointF(origin.X + x, origin.Y + curveY(x)));
            points.Add(new PointF(origin.X + width, origin.Y + curveY(width)));
            return points.ToArray();
        }

        /// <summary>
        /// Draws a round, square or pointer nub of diameter d centred on centre, ringed when the
        /// curve is selected.
        /// </summary>
        public static void DrawNubShape(Graphics g, PointF centre, float d, NubDrawStyle style, Color color, bool selected, float ringThickness)
        {
            var rect = new RectangleF(centre.X - d / 2, centre.Y - d / 2, d, d);
            using (var brush = new SolidBrush(color))
            {
                switch (style)
                {
                    case NubDrawStyle.SQUARE:
                        g.FillRectangle(brush, rect);
                        break;
                    case NubDrawStyle.POINTER:
                        g.FillPolygon(brush, new[]
                        {
                            new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Top),
                            new PointF(rect.Left + d / 2, rect.Bottom)
                        });
                        break;
                    default:
                        g.FillEllipse(brush, rect);
                        break;
                }
            }
            if (selected)
            {
                using (var pen = new Pen(Color.White, ringThickness))
                    g.DrawEllipse(pen, rect);
            }
        }

        /// <summary>Draws a curve's label centred just above its nub at p.</summary>
        public static void DrawLabelAbove(Graphics g, string label, Font font, Color color, PointF p, float nubDiameter)
        {
            SizeF size = MeasureString(g, label, font);
            using (var brush = new SolidBrush(color))
                g.DrawString(label, font, brush, p.X - size.Width / 2, p.Y - nubDiameter / 2 - size.Height - 1, StringFormat.GenericTypographic);
        }

        /// <summary>Marks the channel's sum curve stale and repaints the graph.</summary>
        protected void Changed()
        {
            if (ParentChannel != null)
                ParentChannel.SetCurvesStale();
            else if (ParentGraph != null)
                ParentGraph.SetCurvesStale();
        }
    }
}
