using System;
using System.ComponentModel;
using System.Linq;

namespace Foundation
{
    /// <summary>
    /// Small helpers shared by all parts: enum attributes, property descriptors, and conversions
    /// between the WinForms (System.Drawing) and WPF point and color types.
    /// </summary>
    public static class General
    {
        /// <summary>
        /// The attribute of type T on the enum value's field, or null when it has none. An alias
        /// (a member naming another member's value) shares the attributes of the fields it names.
        /// </summary>
        public static T GetEnumAttribute<T>(Enum value) where T : Attribute
        {
            if (value == null)
                return null;
            return value.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                .Where(field => value.Equals(field.GetValue(null)))
                .SelectMany(field => field.GetCustomAttributes(typeof(T), false).OfType<T>()).FirstOrDefault();
        }

        /// <summary>
        /// The number the text writes, in hexadecimal or decimal digits. Text that is not a number
        /// throws when throwOnError is set and gives 0 otherwise.
        /// </summary>
        public static int ToInt32(string text, bool isHex, bool throwOnError)
        {
            int value;
            var style = isHex ? System.Globalization.NumberStyles.AllowHexSpecifier : System.Globalization.NumberStyles.Integer;
            if (int.TryParse(text, style, System.Globalization.CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            if (throwOnError)
            {
                throw new FormatException(string.Format("'{0}' is not a number.", text));
            }
            return 0;
        }

        /// <summary>
        /// True when both are TCP network infos with the same MAC address.
        /// </summary>
        public static bool AreSameMacAddress(Foundation.Interfaces.INetInfo first, Foundation.Interfaces.INetInfo second)
        {
            var firstTcp = first as Foundation.Interfaces.ITCPNetInfo;
            var secondTcp = second as Foundation.Interfaces.ITCPNetInfo;
            return firstTcp != null && secondTcp != null && firstTcp.MacAddr != null && secondTcp.MacAddr != null
                && firstTcp.MacAddr.SequenceEqual(secondTcp.MacAddr);
        }

        public static PropertyDescriptor GetPropertyDescriptor(object component, string propertyName)
        {
            return TypeDescriptor.GetProperties(component)[propertyName];
        }

        public static System.Windows.Point ToWindowsPoint(this System.Drawing.Point point)
        {
            return new System.Windows.Point(point.X, point.Y);
        }

        public static System.Drawing.Point ToDrawingPoint(this System.Windows.Point point)
        {
            return new System.Drawing.Point((int)Math.Round(point.X), (int)Math.Round(point.Y));
        }

        public static System.Drawing.Color ToDrawingColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static System.Windows.Media.Color ToMediaColor(this System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
