/*
 * Two converters built on BooleanConverter: one shows the element for true, the other for false.
 * Both use Collapsed rather than Hidden, so a hidden element takes no layout space.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Utilities.Converters
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class BoolToVisibilityConverter : BooleanConverter<Visibility>
    {
        public BoolToVisibilityConverter()
            : base(Visibility.Visible, Visibility.Collapsed) { }
    }


    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class InverseBoolToVisibilityConverter : BooleanConverter<Visibility>
    {
        public InverseBoolToVisibilityConverter()
            : base(Visibility.Collapsed, Visibility.Visible) { }
    }
}
