namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>Colour shades for the widgets' drawing.</summary>
    public static class ColorHelper
    {
        /// <summary>
        /// The colour lightened toward white by amount (0 to 1), or darkened toward black by a
        /// negative amount; alpha kept.
        /// </summary>
        public static Color ModifyColor(Color c, float amount)
        {
            amount = Math.Max(-1f, Math.Min(1f, amount));
            Func<int, int> shade = v => amount < 0 ? (int)(v * (1 + amount)) : (int)(v + (255 - v) * amount);
            return Color.FromArgb(c.A, shade(c.R), shade(c.G), shade(c.B));
        }
    }

    /// <summary>Draws a widget's border in a colour, in the 3D style of its text box.</summary>
    public static class ColorBorder
    {
        public static void DrawColorBorder(Graphics g, Color color, Border3DStyle style, Rectangle rect)
        {
            ButtonBorderStyle border;
            switch (style)
            {
                case Border3DStyle.Sunken:
                case Border3DStyle.SunkenInner:
                case Border3DStyle.SunkenOuter:
                    border = ButtonBorderStyle.Inset;
                    break;
                case Border3DStyle.Raised:
                case Border3DStyle.RaisedInner:
                case Border3DStyle.RaisedOuter:
                    border = ButtonBorderStyle.Outset;
                    break;
                default:
                    border = ButtonBorderStyle.Solid;
                    break;
            }
            ControlPaint.DrawBorder(g, rect, color, border);
        }
    }
}
