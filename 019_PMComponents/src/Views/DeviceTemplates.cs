/*
 * Picks a data template for a speaker cell from resources found through the element. Passive
 * device models get the shell template and all others get the venue device template.
 */
using System.Windows;
using PMComponents.ViewModels;
using Foundation.Interfaces;

namespace PMComponents.Views
{
    public static class DeviceTemplates
    {
        private static bool IsPassive(this IDeviceViewModel model)
        {
            return model is IPassiveDeviceViewModel;
        }

        public static DataTemplate Select(SpeakerCellViewModel cellViewModel, FrameworkElement element)
        {
            DataTemplate dataTemplate = null;

            // A null element, cell or model returns null. FindResource throws if the key is not
            // found, and the as-cast gives null if the resource is not a DataTemplate.
            if (element != null && cellViewModel != null && cellViewModel.Model != null)
            {
                if (!cellViewModel.Model.IsPassive())
                {
                    dataTemplate = element.FindResource("VenueDeviceTemplate") as DataTemplate;
                }
                else
                {
                    dataTemplate = element.FindResource("VenueShellDeviceTemplate") as DataTemplate;
                }

            }

            return dataTemplate;
        }

    }
}
