namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Shows a list widget's entries in the property grid by their number and opens them up one
    /// by one.
    /// </summary>
    public class ValueArrayCountConverter : ArrayConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            DiscreteItem[] items = value as DiscreteItem[];
            if (destinationType == typeof(string) && items != null)
            {
                return items.Length + " Items";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
