/*
 * Shows a bool as "On" or "Off"; any non-bool input counts as false.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Utilities.Converters
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class BoolToStringConverter : BooleanConverter<string>
    {
        public BoolToStringConverter()
            : base("On", "Off") { }
    }
}
