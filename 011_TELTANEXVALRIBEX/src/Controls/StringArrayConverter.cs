/*
 * Converts between a string array and one comma-separated line for the property grid. ConvertTo
 * joins with ", " and ConvertFrom splits on commas and trims each piece, so a list round-trips
 * unless a label itself holds a comma or edge spaces. Other types fall to the TypeConverter base.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Shows a list of labels in the property grid as one comma-separated line and reads such a
    /// line back into the list.
    /// </summary>
    public class StringArrayConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                // Empty text gives a one-element array holding an empty string, since Split always
                // returns at least one piece; "a , b" gives {"a","b"}.
                return text.Split(',').Select(s => s.Trim()).ToArray();
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only a string[] is joined here; any other value, such as a list, goes to the base
            // converter.
            if (destinationType == typeof(string) && value is string[])
            {
                return string.Join(", ", (string[])value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
