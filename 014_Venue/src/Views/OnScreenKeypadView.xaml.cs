using System.Windows;
using Venue.ViewModels;

namespace Venue.Views
{
    /// <summary>
    /// The on-screen keypad: each key goes to the view model, which keeps the typed value.
    /// </summary>
    public partial class OnScreenKeypadView : Window
    {
        public OnScreenKeypadView()
        {
            InitializeComponent();
        }

        private void KeyClicked(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as OnScreenKeypadViewModel;
            if (viewModel != null)
                viewModel.ButtonClicked(sender, e);
        }
    }
}
