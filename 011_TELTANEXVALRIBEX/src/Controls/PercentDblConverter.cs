namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Shows a fraction (0.5) as a percentage ("50%") in the property grid and reads a typed
    /// percentage, with or without the sign, back as a fraction.
    /// </summary>
    public class PercentDblConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is double)
            {
                return ((double)value * 100.0).ToString("0.##", culture) + "%";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                return double.Parse(text.Trim().TrimEnd('%').Trim(), NumberStyles.Float, culture ?? CultureInfo.CurrentCulture) / 100.0;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
