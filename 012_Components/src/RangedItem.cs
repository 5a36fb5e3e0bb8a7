/*
 * Discrete item that carries an inclusive numeric range alongside its display value. The column
 * attributes order the editor grid as minimum, maximum, then color.
 */
using Components.ViewModels;
using System.Windows.Media;
using Components.Views;

namespace Components
{
    [EditorInVisibleProperties("Value")]
    public class RangedItem : DiscreteItem
    {
        [GridViewColumnInfo(Width = 100, ColumnTemplate = "MinimumTemplate", Position=0)]
        public double Minimum { get; set; }

        [GridViewColumnInfo(Width = 100, ColumnTemplate = "MaximumTemplate", Position=1)]
        public double Maximum { get; set; }

        [GridViewColumnInfo(Width = 100, ColumnTemplate = "ColorTemplate", Position = 2)]
        public override object Display { get; set; }

        public RangedItem() {
            // set values to avoid init problems
            Minimum = 0;
            Maximum = 0;
            Display = Colors.Transparent;
        }

        public RangedItem(object display, double min, double max) {
            Display = display;
            Minimum = min;
            Maximum = max;
        }

        /// <summary>
        /// Both bounds are inclusive, so two ranges sharing an endpoint both match that value.
        /// </summary>
        public bool IsValueInRange(double value) {
            return (value >= Minimum) && (value <= Maximum);
        }
    }
}
