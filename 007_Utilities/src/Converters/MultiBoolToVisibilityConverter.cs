/*
 * Multi-binding converter that shows the element when any bound bool is true, or when all are true
 * if IsBooleanAnd is set; otherwise it collapses the element.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Foundation;

namespace Utilities.Converters
{
    [ValueConversion(typeof(bool[]), typeof(Visibility))]
    public sealed class MultiBoolToVisibilityConverter : MultiBooleanConverter<Visibility>
    {
        public MultiBoolToVisibilityConverter()
            : base(Visibility.Visible, Visibility.Collapsed) { }
    }
}
