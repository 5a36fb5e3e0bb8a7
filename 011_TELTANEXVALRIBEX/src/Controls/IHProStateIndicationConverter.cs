namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Shows a button state's indication in the property grid by its label text and opens it up
    /// to its label, colour and image settings.
    /// </summary>
    public class IHProStateIndicationConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            StateIndicationItem item = value as StateIndicationItem;
            if (destinationType == typeof(string) && item != null)
            {
                return item.LabelText;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
