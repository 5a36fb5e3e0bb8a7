/*
 * Binds a double as its reciprocal in both directions, so ConvertBack undoes Convert.
 */
using System;
using System.Windows.Data;

namespace Utilities.Converters
{
    [ValueConversion(typeof(double), typeof(double))]
    public class InvertConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // 4.0 gives 0.25 and 0 gives positive infinity; a boxed value that is not a double
            // throws InvalidCastException.
            return 1.0 / (double)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return 1.0 / (double)value;
        }

        #endregion
    }
}
