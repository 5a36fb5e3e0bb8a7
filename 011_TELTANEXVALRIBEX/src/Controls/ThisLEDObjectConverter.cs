namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Shows the value ranges of an LED widget (the widget itself, which the range editor opens)
    /// by their number.
    /// </summary>
    public class ThisLEDObjectConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            TeltaNexLEDBase led = value as TeltaNexLEDBase;
            if (destinationType == typeof(string) && led != null)
            {
                return led.GetMinMaxCount() + " Ranges";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
