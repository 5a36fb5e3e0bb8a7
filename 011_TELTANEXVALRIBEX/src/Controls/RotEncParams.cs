namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using global::Utilities;

    /// <summary>One parameter pair of a rotary encoder: the device object, the rotary parameter and the meter parameter around it.</summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class RotEncParams
    {
        public IQNetAddress iAddr { get; set; }

        public ushort Rotary_Param { get; set; }

        public ushort Meter_Param { get; set; }

        public override string ToString()
        {
            return iAddr + " #" + Rotary_Param + "/" + Meter_Param;
        }
    }

    /// <summary>Shows a rotary encoder (which the address editor opens) by its number of parameter pairs.</summary>
    public class ThisRotaryEncoderConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            TeltaNexRotaryEncoder encoder = value as TeltaNexRotaryEncoder;
            if (destinationType == typeof(string) && encoder != null)
            {
                return encoder.StateVariableItems.Length / 2 + " Pairs";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
