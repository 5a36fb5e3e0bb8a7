/*
 * Passes values between text and System.Drawing.Point through the framework PointConverter.
 * Convert calls ConvertTo with the binding's target type, and ConvertBack parses with ConvertFrom.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Globalization;
using System.Drawing;

namespace Utilities.Converters
{
    [ValueConversion(typeof(string), typeof(System.Drawing.Point))]
    public class StringToPointConverter : IValueConverter
    {
        /// <summary>
        /// One converter instance serves every call on this object. The binding's culture argument
        /// is not passed on, so parsing uses the current culture.
        /// </summary>
        private System.Drawing.PointConverter converter = new System.Drawing.PointConverter();
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return converter.ConvertTo(value, targetType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return converter.ConvertFrom(value);
        }

        #endregion
    }
}
