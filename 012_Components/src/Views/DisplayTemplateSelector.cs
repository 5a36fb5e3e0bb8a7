using System.Windows;
using System.Windows.Controls;

using Components.ViewModels;
using System.Windows.Media;

namespace Components.Views
{
    /// <summary>
    /// Selects a DataTemplate from two choices.
    /// </summary>
    public class DisplayTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the DataTemplate used when Display is a Color.
        /// </summary>
        public DataTemplate ColorTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DataTemplate used when Display is not a Color.
        /// </summary>
        public DataTemplate StringTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Selects a DataTemplate from the two contained.
        /// </summary>
        /// <param name="item">The item being evaluated for templating</param>
        /// <param name="container">The element the template is applied to</param>
        /// <returns>Returns a selected DataTemplate.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not DiscreteItem, including null, get StringTemplate.
            DiscreteItem discreteItem = item as DiscreteItem;
            // Matches only a boxed System.Windows.Media.Color, not a Brush or a color name string.
            if (discreteItem != null && discreteItem.Display is System.Windows.Media.Color)
            {
                return ColorTemplate;
            }
            // Either template property may be null, and null is then returned as the choice.
            return StringTemplate;
        }
    }
}
