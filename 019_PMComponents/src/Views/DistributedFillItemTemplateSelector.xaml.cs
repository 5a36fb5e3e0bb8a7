/*
 * Sends template selection for distributed fill items to DeviceTemplates.Select. An item that is
 * not a PopulatedDistributedCellViewModel, or a container that is not a FrameworkElement, becomes
 * null, so no template is returned.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PMComponents.ViewModels;
using PMComponents.Interfaces;

namespace PMComponents.Views
{
    public class DistributedFillItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            PopulatedDistributedCellViewModel selection = item as PopulatedDistributedCellViewModel;
            return DeviceTemplates.Select(selection, element);
        }
    }
}
