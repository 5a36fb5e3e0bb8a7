/*
 * Passes values between text and System.Drawing.PointF through a PointFConverter. Convert forwards
 * to its ConvertTo with the binding's target type, and ConvertBack forwards to its ConvertFrom.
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
    [ValueConversion(typeof(string), typeof(System.Drawing.PointF))]
    public class StringToPointFConverter : IValueConverter
    {
        /// <summary>
        /// Created once per converter object and shared by both directions; the culture argument of
        /// each call is not forwarded.
        /// </summary>
        private PointFConverter converter = new PointFConverter();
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
