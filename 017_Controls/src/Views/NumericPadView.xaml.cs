using System.Windows;
using Controls.ViewModels;

namespace Controls.Views
{
    /// <summary>
    /// Keypad of device counts; a pressed number or the manual entry goes to the view model.
    /// </summary>
    public partial class NumericPadView : Window
    {
        public NumericPadView()
        {
            InitializeComponent();
        }

        private void OnButtonChecked(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as NumericPadViewModel;
            if (viewModel != null)
            {
                viewModel.OnButtonChecked(e.OriginalSource, e);
            }
        }

        private void OnManualClick(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as NumericPadViewModel;
            if (viewModel != null)
            {
                viewModel.OnManualClick(sender, e);
            }
        }
    }
}
