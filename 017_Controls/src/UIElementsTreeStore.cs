/*
 * Converts a double into display text. It picks the formatter with the largest Threshold not above
 * the value and formats value divided by that threshold. Example: thresholds 1 with "{0} B" and
 * 1024 with "{0:0.0} KB", value 2048 → 1024 is chosen → "2.0 KB". ConvertBack reverses this by
 * stripping a format from the text and multiplying the parsed number by its threshold.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Controls
{
    public class ValueToDisplayConverter : IValueConverter
    {

        public CustomFormatterCollection ThresholdFormats { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var numValue = (double)value;

            CustomFormatter formatter = null;

            // Collection order does not matter here, since the largest qualifying threshold wins.
            foreach (var thresholdFormat in ThresholdFormats)
            {
                if (numValue >= thresholdFormat.Threshold)
                {
                    if (formatter == null)
                    {
                        formatter = thresholdFormat;
                    }
                    else if (formatter.Threshold < thresholdFormat.Threshold)
                    {
                        formatter = thresholdFormat;
                    }
                }
            }

            var localPosition = numValue / formatter.Threshold;

            // A zero threshold gives infinity (5/0) or NaN (0/0). The raw value is then formatted
            // unscaled.
            if (double.IsNaN(localPosition) || double.IsInfinity(localPosition))
            {
                localPosition = numValue;
            }

            return string.Format(formatter.StringFormat, localPosition);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var strValue = (string)value;

            if (!string.IsNullOrEmpty(strValue))
            {
                // Formatters are tried in collection order. The first one whose stripped text
                // parses wins, so order matters on the way back.
                foreach (var thresholdFormat in ThresholdFormats)
                {
                    var strippedValue = NumericSpinner.StripFormat(strValue, thresholdFormat.StringFormat);
                    double result;

                    if (!string.IsNullOrEmpty(strippedValue) && double.TryParse(strippedValue, out result))
                    {
                        return result * thresholdFormat.Threshold;
                    }
                }
            }

            // Reached for null or empty text, or when no format yields a parsable number.
            return null;
        }
    }

    public class CustomFormatter
    {
        public double Threshold { get; set; }

        public string StringFormat { get; set; }
    }

    public class CustomFormatterCollection : System.Collections.ObjectModel.ObservableCollection<CustomFormatter>
    {
        
    }
}
