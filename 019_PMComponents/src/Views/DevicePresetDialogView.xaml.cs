using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PMComponents.ViewModels;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for DevicePresetDialogView.xaml
    /// </summary>
    public partial class DevicePresetDialogView : Window
    {
        /// <summary>
        /// InitializeComponent is not called here; the view locator calls it.
        /// </summary>
        public DevicePresetDialogView()
        {
        }

        void PresetName_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ((DevicePresetDialogViewModel)DataContext).presetName_PreviewMouseLeftButtonUp(sender, e);
        }
    }
}
