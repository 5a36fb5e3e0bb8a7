/*
 * Draws read-only numeric meters that show a parameter's position either as lit segments or as a
 * filled bar. When a state variable changes, each meter stores SVPosition in m_position and
 * invalidates itself. OnPaint and Draw both run DrawFast, which paints the background and then the
 * segments or bar from that stored value. The segment meter spaces its segments along Orientation
 * inside the border insets and lights LitSegments of them in colours from SectionColor. The
 * horizontal variant changes only the orientation and default size, and the fast meter fills from
 * the bottom edge in ForeColor.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A meter of SegmentCount segments lit from its start (Orientation) up to the parameter's
    /// position in its range: the lower 60% of the segments in Section1Color, the next 25% in
    /// Section2Color, the rest in Section3Color; unlit ones in OffColor.
    /// </summary>
    [TeltaNexControl]
    [Description("Segment Meter")]
    [ToolboxName("Segment Meter")]
    public class TeltaNexSegMeter : TeltaNexMeterBase, IDrawFastControl
    {
        /// <summary>
        /// Last position read from SVPosition. Painting uses this stored value, so a repaint shows
        /// what the latest change reported.
        /// </summary>
        private double m_position;

        public TeltaNexSegMeter()
        {
            _controlType = eControlCompatibility.Numeric | eControlCompatibility.ReadOnly;
            _SupportedMorphTypes = new System.Type[] { typeof(TeltaNexGradMeter), typeof(TeltaNexSegMeter2), typeof(TeltaNexSegDial), typeof(TeltaNexFastMeter), typeof(TeltaNexLabel) };
            // ResizeRedraw is needed because segment length is derived from the control's size, so
            // a resize must repaint every segment.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            Size = new Size(20, 100);
            SegmentCount = 20;
            SegmentSpacing = 2;
            OffColor = Color.Black;
            SegBorder = Color.LightGray;
            Section1Color = Color.Lime;
            Section2Color = Color.Yellow;
            Section3Color = Color.Red;
            HelpLink = "Meter_Segment.htm";
        }

        public override string HappyClassName
        {
            get { return "Meter - Segment"; }
        }

        [Category("\t\t\t\tMeter")] public MeterOrientation Orientation { get; set; }
        [Category("\t\t\t\tMeter")] public int SegmentCount { get; set; }
        [Category("\t\t\t\tMeter")] public int SegmentSpacing { get; set; }
        [Category("\t\t\t\tMeter")] public Color OffColor { get; set; }
        [Category("\t\t\t\tMeter")] public Color SegBorder { get; set; }
        [Category("\t\t\t\tMeter")] public Color Section1Color { get; set; }
        [Category("\t\t\t\tMeter")] public Color Section2Color { get; set; }
        [Category("\t\t\t\tMeter")] public Color Section3Color { get; set; }
        [Category("\t\t\t\tMeter")] public int TopBorder { get; set; }
        [Category("\t\t\t\tMeter")] public int BottomBorder { get; set; }
        [Category("\t\t\t\tMeter")] public int LeftBorder { get; set; }
        [Category("\t\t\t\tMeter")] public int RightBorder { get; set; }

        /// <summary>The number of segments lit at a position (0 to 1).</summary>
        public int LitSegments(double position)
        {
            // The position is clamped to 0..1 before scaling, and Math.Round rounds a midpoint to
            // the even number. With 20 segments, 0.47 gives 9.4, so 9 are lit; 0.025 gives 0.5, so
            // none are lit; and 1.3 is clamped to 1, so all 20 are lit.
            return (int)System.Math.Round(System.Math.Max(0.0, System.Math.Min(1.0, position)) * SegmentCount);
        }

        /// <summary>The colour of the segment at an index (0 at the meter's start) when lit.</summary>
        public Color SectionColor(int index)
        {
            // The thresholds are fractional and compared with the integer index. With 20 segments,
            // indices 0-11 get Section1Color (below 12), 12-16 get Section2Color (below 17), and
            // 17-19 get Section3Color.
            if (index < SegmentCount * 0.6)
                return Section1Color;
            return index < SegmentCount * 0.85 ? Section2Color : Section3Color;
        }

        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            // The value is stored before InvalidateEx, so the paint that follows draws the new
            // position.
            m_position = SVPosition;
            InvalidateEx();
            base.StateVariableValueChanged(obj, svid);
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public virtual void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            // With no segments there is nothing to lay out, and returning here also avoids
            // dividing by zero when computing len.
            if (SegmentCount <= 0)
                return;
            Rectangle area = new Rectangle(LeftBorder, TopBorder, Width - LeftBorder - RightBorder, Height - TopBorder - BottomBorder);
            bool vertical = Orientation == MeterOrientation.Bottom_to_Top || Orientation == MeterOrientation.Top_to_Bottom;
            // Spacing appears only between segments, so count-1 gaps are removed first. With the
            // default 20x100 size, no borders, spacing 2 and 20 segments, each segment is
            // (100-38)/20 = 3.1 units long.
            float len = ((vertical ? area.Height : area.Width) - SegmentSpacing * (SegmentCount - 1)) / (float)SegmentCount;
            int lit = LitSegments(m_position);
            for (int i = 0; i < SegmentCount; i++)
            {
                // Offset of segment i from the meter's start. In the example above, segment 1
                // starts at 5.1.
                float start = i * (len + SegmentSpacing);
                RectangleF seg;
                switch (Orientation)
                {
                    // Segments count up from the bottom edge, so segment 0 spans 96.9 to 100 in
                    // the default layout.
                    case MeterOrientation.Bottom_to_Top: seg = new RectangleF(area.Left, area.Bottom - start - len, area.Width, len); break;
                    case MeterOrientation.Top_to_Bottom: seg = new RectangleF(area.Left, area.Top + start, area.Width, len); break;
                    case MeterOrientation.Left_to_Right: seg = new RectangleF(area.Left + start, area.Top, len, area.Height); break;
                    // Any orientation not listed above is drawn from the right edge leftward.
                    default: seg = new RectangleF(area.Right - start - len, area.Top, len, area.Height); break;
                }
                // Segments below the lit count use their section colour and all others use
                // OffColor. Each segment is then outlined in SegBorder whether it is lit or not.
                using (var brush = new SolidBrush(i < lit ? SectionColor(i) : OffColor))
                    dc.FillRectangle(brush, seg);
                using (var pen = new Pen(SegBorder))
                    dc.DrawRectangle(pen, seg.X, seg.Y, seg.Width, seg.Height);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Painting goes straight to DrawFast, the same routine Draw uses.
            DrawFast(e.Graphics);
        }
    }

    /// <summary>The segment meter laid out left to right.</summary>
    [TeltaNexControl]
    [Description("Horizontal Segment Meter")]
    [ToolboxName("Segment Meter 2")]
    public class TeltaNexSegMeter2 : TeltaNexSegMeter
    {
        public TeltaNexSegMeter2()
        {
            // Only the orientation and a wide default size differ; drawing is inherited unchanged.
            Orientation = MeterOrientation.Left_to_Right;
            Size = new Size(100, 20);
        }

        public override string HappyClassName
        {
            get { return "Meter - Segment Horizontal"; }
        }
    }

    /// <summary>A plain bar meter filled in the fore colour up to the parameter's position.</summary>
    [TeltaNexControl]
    [Description("Fast Meter")]
    [ToolboxName("Fast Meter")]
    public class TeltaNexFastMeter : TeltaNexMeterBase, IDrawFastControl
    {
        private double m_position;

        public TeltaNexFastMeter()
        {
            _controlType = eControlCompatibility.Numeric | eControlCompatibility.ReadOnly;
            _SupportedMorphTypes = new System.Type[] { typeof(TeltaNexGradMeter), typeof(TeltaNexSegMeter), typeof(TeltaNexSegMeter2), typeof(TeltaNexLabel) };
            SetStyle(ControlStyles.ResizeRedraw, true);
            Size = new Size(12, 100);
            ForeColor = Color.Lime;
            BackColor = Color.Black;
        }

        public override string HappyClassName
        {
            get { return "Meter - Fast"; }
        }

        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            m_position = SVPosition;
            InvalidateEx();
            base.StateVariableValueChanged(obj, svid);
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            // The clamped position is scaled by the full height and truncated. With a height of
            // 100, a position of 0.456 gives 45, so the bar covers y 55 to 100. Borders and
            // Orientation play no part in this meter.
            int h = (int)(Height * System.Math.Max(0.0, System.Math.Min(1.0, m_position)));
            using (var brush = new SolidBrush(ForeColor))
                dc.FillRectangle(brush, 0, Height - h, Width, h);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }
}
