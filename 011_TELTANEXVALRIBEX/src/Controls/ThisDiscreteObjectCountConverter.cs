namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Shows the values list of a list widget (the widget itself, which the list editor opens) by
    /// the number of its entries.
    /// </summary>
    public class ThisDiscreteObjectCountConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            TeltaNexDiscreteControl ctrl = value as TeltaNexDiscreteControl;
            if (destinationType == typeof(string) && ctrl != null)
            {
                return ctrl.CtrlItemCount + " Items";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
