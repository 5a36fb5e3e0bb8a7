/*
 * Parses text into a System.Drawing.Size with the framework SizeConverter and turns it back
 * through ConvertTo. The direction is the reverse of the two point converters, whose Convert calls
 * ConvertTo.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Globalization;

namespace Utilities.Converters
{
    [ValueConversion(typeof(string), typeof(System.Drawing.Size))]
    public class StringToSizeConverter : IValueConverter
    {
        private System.Drawing.SizeConverter converter = new System.Drawing.SizeConverter();
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertFrom reads width and height, e.g. "10, 20" where the list separator is a
            // comma, using the current culture rather than the binding's.
            return converter.ConvertFrom(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertTo is given the binding's source type, so the source must be a type
            // SizeConverter can produce.
            return converter.ConvertTo(value, targetType);
        }

        #endregion
    }
}
