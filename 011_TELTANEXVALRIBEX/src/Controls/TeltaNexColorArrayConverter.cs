namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Shows a colour array in the property grid as its colours in one line ("Red; Blue") and
    /// reads such a line back; the elements expand as an array's do.
    /// </summary>
    public class TeltaNexColorArrayConverter : ArrayConverter
    {
        private static readonly ColorConverter ColorConv = new ColorConverter();

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value as string;
            if (s == null)
                return base.ConvertFrom(context, culture, value);
            return s.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => (Color)ColorConv.ConvertFromString(context, CultureInfo.InvariantCulture, p.Trim()))
                    .ToArray();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var colors = value as Color[];
            if (destinationType == typeof(string) && colors != null)
                return string.Join("; ", colors.Select(c => ColorConv.ConvertToString(context, CultureInfo.InvariantCulture, c)));
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
