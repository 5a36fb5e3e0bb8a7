/*
 * Gives every value of the bound value's enum type, so a list can be filled from one enum
 * property; null gives null.
 */
using System;
using System.Windows.Data;

namespace Utilities.Converters
{
    public class EnumTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // Enum.GetValues throws ArgumentException when the runtime type is not an enum.
                return Enum.GetValues(value.GetType());
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
