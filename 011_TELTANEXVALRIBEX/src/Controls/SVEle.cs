namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using global::Utilities;

    /// <summary>
    /// One parameter of a multi-value fader as the property grid shows it: its address, id,
    /// arrow colour, its own limits and whether it is the primary one.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SVEle
    {
        public SVEle()
        {
            Color = Color.Empty;
        }

        public IQNetAddress iAddr { get; set; }

        public ushort SVID { get; set; }

        public bool Primary { get; set; }

        public Color Color { get; set; }

        public string Max { get; set; }

        public string Min { get; set; }

        public override string ToString()
        {
            return iAddr + " #" + SVID;
        }
    }

    /// <summary>Shows a fader's parameter list as its count; the entries expand below it.</summary>
    public class EleItemsConverter : ArrayConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            SVEle[] items = value as SVEle[];
            if (destinationType == typeof(string) && items != null)
            {
                return items.Length + " Parameters";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>Shows a multi-value fader (which the address editor opens) by its number of parameters.</summary>
    public class ThisMVSliderConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            TeltaNexMVSlider slider = value as TeltaNexMVSlider;
            if (destinationType == typeof(string) && slider != null)
            {
                return slider.StateVariableItems.Length + " Parameters";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
