/*
 * Turns a bool binding value into the text "Enabled" or "Disabled", with an empty string for null;
 * ConvertBack always returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;


namespace Utilities.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    public class BoolToStringControlPortEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return "";
            }
            // A non-null value that is not a bool throws InvalidCastException here.
            bool temp = (bool)value;
            return temp ? "Enabled" : "Disabled";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
