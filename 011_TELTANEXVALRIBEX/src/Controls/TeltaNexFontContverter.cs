namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;

    /// <summary>
    /// Font converter for control properties: the text form is the culture-invariant one that
    /// panel files store, so the property grid shows and accepts the same text on any machine.
    /// </summary>
    public class TeltaNexFontContverter : FontConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return base.ConvertFrom(context, CultureInfo.InvariantCulture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return base.ConvertTo(context, CultureInfo.InvariantCulture, value, destinationType);
        }
    }
}
