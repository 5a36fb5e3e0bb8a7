/*
 * Chooses each speaker array cell's template by passing the item, as a
 * PopulatedSpeakerArrayCellViewModel or null, and the container, as a FrameworkElement, to
 * DeviceTemplates.Select.
 */
using System.Windows;
using System.Windows.Controls;
using PMComponents.ViewModels;

namespace PMComponents.Views.PMSpeakerArray
{
    public class SpeakerCellTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate( object item, DependencyObject container )
        {
            var element = container as FrameworkElement;
            var viewModel = item as PopulatedSpeakerArrayCellViewModel;

            return DeviceTemplates.Select(viewModel, element);
        }
    }
}
