namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Shows a widget's image in the property grid by its resource name, "(none)" without an
    /// image; the image itself is chosen in the image editor, never typed.
    /// </summary>
    public class ImageInfoConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                ImageInfoItem item = value as ImageInfoItem;
                if (item == null || item.Image == null)
                {
                    return "(none)";
                }
                return string.IsNullOrEmpty(item.ResourceName) ? "(image)" : item.ResourceName;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
