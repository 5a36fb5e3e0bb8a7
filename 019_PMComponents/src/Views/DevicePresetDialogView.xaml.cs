using System.Windows;
using System.Windows.Controls;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for DevicePresetDialogView.xaml
    /// </summary>
    public partial class DevicePresetDialogView : Window
    {
        /// <summary>
        /// InitializeComponent is not called here, so the XAML content is not loaded.
        /// </summary>
        public DevicePresetDialogView()
        {
        }
    }
}
