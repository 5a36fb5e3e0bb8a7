/*
 * Each To* method has a one-argument form that passes the type's zero or empty value as the
 * default, and a two-argument form that does the work. Numeric, boolean and enum conversions go
 * through Convert or Enum and turn any exception into the default. Sizes and points share FromPair
 * and ToPair, which write and read an invariant-culture "a,b" text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace Utilities
{
    /// <summary>
    /// Conversions between stored settings (strings in XML attributes and property tables) and
    /// values. A missing or unreadable value gives the default instead of an exception; the
    /// From* methods write the text the To* methods read back.
    /// </summary>
    public static class Safe
    {
        public static int ToInt(object o) { return ToInt(o, 0); }

        public static int ToInt(object o, int def)
        {
            // Convert reads strings with the current culture and rounds fractions to even, so 2.5
            // gives 2 and 3.5 gives 4; text such as "abc" gives def.
            try { return o == null ? def : Convert.ToInt32(o); }
            catch (Exception) { return def; }
        }

        public static uint ToUInt(object o) { return ToUInt(o, 0); }

        public static uint ToUInt(object o, uint def)
        {
            // A negative number overflows uint, so -1 gives def rather than its bits.
            try { return o == null ? def : Convert.ToUInt32(o); }
            catch (Exception) { return def; }
        }

        public static double ToDouble(object o) { return ToDouble(o, 0.0); }

        public static double ToDouble(object o, double def)
        {
            try { return o == null ? def : Convert.ToDouble(o); }
            catch (Exception) { return def; }
        }

        public static float ToFloat(object o) { return ToFloat(o, 0f); }

        public static float ToFloat(object o, float def)
        {
            try { return o == null ? def : Convert.ToSingle(o); }
            catch (Exception) { return def; }
        }

        public static bool ToBool(object o) { return ToBool(o, false); }

        public static bool ToBool(object o, bool def)
        {
            // Text must be "True" or "False" (case ignored), so "1" or "yes" gives def, while a
            // number is true when nonzero.
            try { return o == null ? def : Convert.ToBoolean(o); }
            catch (Exception) { return def; }
        }

        public static string ToString(object o) { return ToString(o, string.Empty); }

        public static string ToString(object o, string def)
        {
            // No catch is needed here: every non-null object has ToString.
            return o == null ? def : o.ToString();
        }

        public static Guid ToGuid(object o) { return ToGuid(o, Guid.Empty); }

        public static Guid ToGuid(object o, Guid def)
        {
            if (o is Guid)
                return (Guid)o;
            Guid g;
            // Anything that is not a Guid is read from its text, so a malformed text gives def.
            return o != null && Guid.TryParse(o.ToString(), out g) ? g : def;
        }

        /// <summary>
        /// The member of the enum that the text names (case ignored) or the number gives.
        /// </summary>
        public static object ToEnum(Type enumType, object o) { return ToEnum(enumType, o, Enum.ToObject(enumType, 0)); }

        public static object ToEnum(Type enumType, object o, object def)
        {
            // A number's text that names no member still becomes that value, and a comma-separated
            // list of names combines them.
            try { return o == null ? def : Enum.Parse(enumType, o.ToString(), true); }
            catch (Exception) { return def; }
        }

        /// <summary>
        /// A named color is written by name, any other by its ARGB number.
        /// </summary>
        public static string FromColor(Color c)
        {
            // Color.Red is written "Red"; opaque white made by FromArgb has no name and is written
            // "-1".
            return c.IsNamedColor ? c.Name : c.ToArgb().ToString(CultureInfo.InvariantCulture);
        }

        public static Color ToColor(object o) { return ToColor(o, Color.Empty); }

        public static Color ToColor(object o, Color def)
        {
            if (o is Color)
                return (Color)o;
            string s = o as string;
            if (string.IsNullOrEmpty(s))
                return def;
            int argb;
            // Numbers are tried first to match FromColor's number form, so "-1" reads back as
            // opaque white.
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out argb))
                return Color.FromArgb(argb);
            try
            {
                // Other text, such as "Red" or "#FF0000", goes to ColorTranslator; an empty result
                // falls back to def.
                Color c = ColorTranslator.FromHtml(s);
                return c.IsEmpty ? def : c;
            }
            catch (Exception) { return def; }
        }

        public static string FromFont(Font f)
        {
            // The invariant-culture string keeps the saved text the same whatever the machine's
            // number format.
            return f == null ? string.Empty : TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(f);
        }

        public static Font ToFont(object o, Font def)
        {
            string s = o as string;
            if (string.IsNullOrEmpty(s))
                return def;
            try { return (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(s) ?? def; }
            catch (Exception) { return def; }
        }

        public static string FromSize(Size s) { return FromPair(s.Width, s.Height); }

        public static Size ToSize(object o, Size def)
        {
            double[] v = ToPair(o);
            // The cast drops each fraction toward zero, so "10.7,-3.2" gives a size of 10 by -3.
            return v == null ? def : new Size((int)v[0], (int)v[1]);
        }

        public static string FromPoint(Point p) { return FromPair(p.X, p.Y); }

        public static Point ToPoint(object o, Point def)
        {
            double[] v = ToPair(o);
            return v == null ? def : new Point((int)v[0], (int)v[1]);
        }

        public static string FromPointF(PointF p) { return FromPair(p.X, p.Y); }

        public static PointF ToPointF(object o, PointF def)
        {
            double[] v = ToPair(o);
            return v == null ? def : new PointF((float)v[0], (float)v[1]);
        }

        private static string FromPair(double a, double b)
        {
            // Invariant culture keeps a comma decimal mark from clashing with the separator, so
            // 1.5 and 2 give "1.5,2".
            return a.ToString(CultureInfo.InvariantCulture) + "," + b.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The two numbers of "a,b"; null when the text is not such a pair.
        /// </summary>
        private static double[] ToPair(object o)
        {
            string s = o as string;
            if (s == null)
                return null;
            string[] parts = s.Split(',');
            double a, b;
            // The text needs exactly two parts, so "1,2,3" and "1" give null; spaces around each
            // number are trimmed, so " 3 , 4 " reads as 3 and 4.
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out b))
                return null;
            return new[] { a, b };
        }
    }
}
