using System;
using System.Globalization;
using System.Windows.Data;

namespace Utilities.Converters
{
    /// <summary>
    /// Description:
    /// =============
    /// Given an object type, will retrieve the list of enumeration types and return them so
    /// that a drop down list will be populated with the contents of the enumeration.
    /// </summary>
    public class EnumsFromPropertyTypeConverter : IValueConverter
    {
        /// <summary>
        /// The bound value must be a Type object, not an instance. Non-enum types and null yield
        /// null, leaving the list empty.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = value as Type;
            if(type != null && type.IsEnum)
            {
                return Enum.GetValues(type);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
