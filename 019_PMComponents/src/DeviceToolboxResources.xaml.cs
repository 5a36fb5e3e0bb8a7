/*
 * Handles the edit and delete buttons of a resource dictionary's rack-template items. Each handler
 * reads the template from the clicked element's DataContext: edit passes it to RackBuilder, and
 * delete first asks the user to confirm and then removes it through RackTemplateManager.
 */
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using System.Windows;
using System.Windows.Controls;
using Utilities;

namespace PMComponents
{

    public partial class DeviceToolboxResources : ResourceDictionary
    {
        public DeviceToolboxResources()
        {
            InitializeComponent();
        }

        void EditTemplateButton_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement button = sender as FrameworkElement;
            // Clicks whose sender is not a FrameworkElement, or whose bound item is not a rack
            // template, are ignored.
            if (button != null && button.DataContext is IRackTemplate)
            {
                IRackTemplate template = button.DataContext as IRackTemplate;
                RackBuilder.OpenForEditing(template);
            }
        }

        void DeleteTemplateButton_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement button = sender as FrameworkElement;
            if (button != null && button.DataContext is IRackTemplate)
            {
                IRackTemplate template = button.DataContext as IRackTemplate;
                // The dialog names the template so the user can see which rack will be removed.
                string message = string.Format("The Custom Rack '{0}' will be permanently removed.\n\nAre you sure you want to do this?", template.Name);
                WPFMessageBoxResult result = WPFMessageBox.Show(Foundation.TeltaNexStrings.APP_NAME, message, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
                // Any answer other than Yes, including closing the dialog, leaves the template in
                // place.
                if (result == WPFMessageBoxResult.Yes)
                {
                    RackTemplateManager.Instance.Delete(template);
                }
            }
        }
    }
}
