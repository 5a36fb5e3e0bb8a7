/*
 * Colour LEDs. The base class picks the first range of MinMaxArray that holds the parameter's
 * value and hands it to SetCurrentItem, which keeps that range's colour in m_curColor. The next
 * paint fills a circle with that colour, or the whole client area in the region LED. Replacing the
 * table resets the colour to its first entry and repaints. When no range holds the value, the
 * colour from before stays, because SetCurrentItem ignores anything that is not a MinMaxColor,
 * null included.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>One range of a colour LED's table: the colour shown while the value lies in it.</summary>
    public class MinMaxColor : MinMaxItem
    {
        public MinMaxColor()
        {
            Color = Color.Black;
        }

        /// <summary>
        /// Copies both range ends through the base constructor, then the colour; Color is a struct,
        /// so the copy holds its own colour value.
        /// </summary>
        public MinMaxColor(MinMaxColor rhs)
            : base(rhs)
        {
            Color = rhs.Color;
        }

        public Color Color { get; set; }
    }

    /// <summary>
    /// An LED drawn as a lit circle: the colour of the first range of its table that holds the
    /// parameter's value; the table's first colour before any value arrives.
    /// </summary>
    [TeltaNexControl]
    [Description("Color LED")]
    [ToolboxName("LED")]
    public class TeltaNexLEDColor : TeltaNexLEDBase, IDrawFastControl
    {
        private MinMaxColor[] m_MinMax;
        private Color m_curColor = Color.Black;

        public TeltaNexLEDColor()
        {
            _controlType = eControlCompatibility.Numeric | eControlCompatibility.ReadOnly;
            _SupportedMorphTypes = new System.Type[] { typeof(TeltaNexImgList), typeof(TeltaNexLEDRegion) };
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            Size = new Size(15, 15);
            // Default table for a two-state parameter: 0 shows dark green and 1 shows lime. A
            // value such as 0.5 falls in neither range, since each test is Min <= value <= Max, so
            // the last colour stays.
            MinMaxArray = new[]
            {
                new MinMaxColor { MinString = "0", MaxString = "0", Color = Color.DarkGreen },
                new MinMaxColor { MinString = "1", MaxString = "1", Color = Color.Lime },
            };
            HelpLink = "LED.htm";
        }

        public override string HappyClassName
        {
            get { return "LED"; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("\t\t\t\t\t\tParameters")]
        [DisplayName("MinMaxArray")]
        [Description("This is the Min/Max/Color array.")]
        public MinMaxColor[] MinMaxArray
        {
            get { return m_MinMax; }
            set
            {
                m_MinMax = value;
                // A null or empty table gives black; otherwise the first entry's colour shows
                // until a value picks a range.
                m_curColor = m_MinMax != null && m_MinMax.Length > 0 ? m_MinMax[0].Color : Color.Black;
                InvalidateEx();
            }
        }

        public override MinMaxItem GetMinMaxItem(int index)
        {
            // An index past the end, or a missing table, gives null, which the base loop skips.
            return m_MinMax == null || index >= m_MinMax.Length ? null : m_MinMax[index];
        }

        public override int GetMinMaxCount()
        {
            return m_MinMax == null ? 0 : m_MinMax.Length;
        }

        public override void SetCurrentItem(MinMaxItem item)
        {
            var mmc = item as MinMaxColor;
            if (mmc != null)
                m_curColor = mmc.Color;
        }

        /// <summary>The colour shown now.</summary>
        [Browsable(false)]
        public Color CurrentColor
        {
            get { return m_curColor; }
        }

        public override void Draw(Graphics gr)
        {
            DrawFast(gr);
        }

        public virtual void DrawFast(Graphics dc)
        {
            DrawFastBackground(dc);
            dc.SmoothingMode = SmoothingMode.AntiAlias;
            // The width and height are one less than the control's, so the outline's right and
            // bottom edges stay inside the client area; a 15 by 15 LED draws a 14 by 14 circle.
            Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
            using (var brush = new SolidBrush(m_curColor))
                dc.FillEllipse(brush, r);
            dc.DrawEllipse(Pens.DimGray, r);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            DrawFast(e.Graphics);
        }
    }

    /// <summary>A colour LED that lights its whole rectangle, for marking a region of a panel.</summary>
    [TeltaNexControl]
    [Description("Region LED")]
    [ToolboxName("Region LED")]
    public class TeltaNexLEDRegion : TeltaNexLEDColor
    {
        public TeltaNexLEDRegion()
        {
            _SupportedMorphTypes = new System.Type[] { typeof(TeltaNexImgList), typeof(TeltaNexLEDColor) };
            Size = new Size(60, 40);
        }

        public override string HappyClassName
        {
            get { return "LED - Region"; }
        }

        /// <summary>
        /// Fills the whole client area with the current colour; unlike the round LED, it draws
        /// neither the background nor an outline.
        /// </summary>
        public override void DrawFast(Graphics dc)
        {
            using (var brush = new SolidBrush(CurrentColor))
                dc.FillRectangle(brush, ClientRectangle);
        }
    }
}
