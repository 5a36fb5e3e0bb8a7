using System;

namespace Utilities
{
    /// <summary>
    /// Conversions between the signed and unsigned 32-bit forms of state variable values. The bits
    /// are kept as they are, so a value copied from one form to the other and back is unchanged.
    /// </summary>
    public static class IntConversion
    {
        public static uint ToUInt32(int value)
        {
            return unchecked((uint)value);
        }

        public static int ToInt32(uint value)
        {
            return unchecked((int)value);
        }

        public static uint ConvertToUInt32(object value)
        {
            if (value is int)
            {
                return ToUInt32((int)value);
            }
            return Convert.ToUInt32(value);
        }

        public static int ToInt(this object value)
        {
            if (value is uint)
            {
                return ToInt32((uint)value);
            }
            return Convert.ToInt32(value);
        }
    }
}
