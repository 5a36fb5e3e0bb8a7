/*
 * Negates a bool in both directions. Null is treated as false and so becomes true, and any
 * non-null value that is not a bool throws on the cast.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Utilities.Converters
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class NotBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return true;
            }
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return true;
            }
            return !((bool)value);
        }
    }
}
