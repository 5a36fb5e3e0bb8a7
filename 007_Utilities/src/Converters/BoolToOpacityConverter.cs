/*
 * Maps true to opacity 1.0, and false or any non-bool input to 0.0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Utilities.Converters
{
    [ValueConversion(typeof(bool), typeof(double))]
    public sealed class BoolToOpacityConverter : BooleanConverter<double>
    {
        public BoolToOpacityConverter()
            : base(1.0, 0.0) { }
    }
}
