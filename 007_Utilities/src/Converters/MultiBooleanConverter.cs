/*
 * Combines several bound values into one of two results: when every value is a bool, they are
 * joined with OR, or with AND when IsBooleanAnd is set. Example: [true, false] gives True under OR
 * and False under AND.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace Utilities.Converters
{
    public abstract class MultiBooleanConverter<T> : IMultiValueConverter
    {
        public MultiBooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        public T True { get; set; }

        public T False { get; set; }

        public bool IsBooleanAnd { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-bool input, such as DependencyProperty.UnsetValue before a binding resolves,
            // yields False. With no values at all, AND gives True and OR gives False.
            if (!values.All(v => v is bool))
            {
                return False;
            }
            var result = IsBooleanAnd ? values.All(o => (bool)o) : values.Any(o => (bool)o);
            return result ? True : False;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new[] { value };
        }
    }
}
