/*
 * Lets property grids edit a System.Drawing.PointF as text or as separate X and Y rows. Text is
 * split on the first character of the culture's list separator and each part is parsed as a float;
 * writing joins the values with the whole separator and a space, and the trimming on read lets
 * that text read back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Utilities
{
    /// <summary>
    /// Converts a PointF to and from its text "X, Y" (the culture's list separator), and shows X
    /// and Y as its properties in a property grid.
    /// </summary>
    public class PointFConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            // A null culture falls back to the current culture for both the separator and number
            // parsing.
            culture = culture ?? CultureInfo.CurrentCulture;
            // Parts are parsed before they are counted, so "" or "1, x" throws a FormatException
            // from float.Parse, while "1, 2, 3" reaches the ArgumentException below. With en-US,
            // "1.5, 2" gives "1.5" and " 2", trimmed to PointF(1.5, 2).
            var parts = text.Split(culture.TextInfo.ListSeparator[0]).Select(p => float.Parse(p.Trim(), culture)).ToArray();
            if (parts.Length != 2)
            {
                throw new ArgumentException("A point needs two values, X and Y: " + text);
            }
            return new PointF(parts[0], parts[1]);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || destinationType == typeof(PointF) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is PointF)
            {
                culture = culture ?? CultureInfo.CurrentCulture;
                var point = (PointF)value;
                return point.X.ToString(culture) + culture.TextInfo.ListSeparator + " " + point.Y.ToString(culture);
            }
            if (destinationType == typeof(PointF) && value is string)
            {
                return ConvertFrom(context, culture, value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Each entry is unboxed straight to float, so the grid must supply boxed floats for X
            // and Y.
            return new PointF((float)propertyValues["X"], (float)propertyValues["Y"]);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Sorting by the name list shows X before Y.
            return TypeDescriptor.GetProperties(typeof(PointF), attributes).Sort(new[] { "X", "Y" });
        }
    }
}
