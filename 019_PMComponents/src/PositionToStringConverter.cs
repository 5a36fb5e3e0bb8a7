using System;
using System.Globalization;
using System.Windows.Data;
using Components;

namespace PMComponents
{
    /// <summary>
    /// Shows a meter's position as its primary state variable's unit value, written with
    /// StringFormat. Without a primary variable the position itself is shown.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class PositionToStringConverter : IValueConverter
    {
        public QSubrangedViewModel ViewModel { get; set; }

        public string StringFormat { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double position = System.Convert.ToDouble(value, culture);
            double unitValue = ViewModel != null && ViewModel.Primary != null && ViewModel.Primary.SV != null
                ? ViewModel.Primary.SV.UnitPosToUnitVal(position)
                : position;
            return string.Format(culture, StringFormat ?? "{0}", unitValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
