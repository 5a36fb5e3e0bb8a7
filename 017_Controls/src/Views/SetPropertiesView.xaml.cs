using System.Windows;
using System.Windows.Input;
using Controls.ViewModels;

namespace Controls.Views
{
    /// <summary>
    /// Entry of a property value; OK and Cancel go to the view model.
    /// </summary>
    public partial class SetPropertiesView : Window
    {
        public SetPropertiesView()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as SetPropertiesViewModel;
            if (viewModel != null) viewModel.OnOKClicked(sender, e);
        }

        private void OnCancelClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as SetPropertiesViewModel;
            if (viewModel != null) viewModel.OnCancelClicked(sender, e);
        }
    }
}
