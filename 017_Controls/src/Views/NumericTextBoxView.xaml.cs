/*
 * Code-behind of a number entry window that hands text changes, key presses and OK/Cancel clicks
 * to the NumericTextBoxViewModel in DataContext. The view keeps no state of its own, and each
 * event is dropped while no such view model is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controls.ViewModels;

namespace Controls.Views
{
    /// <summary>
    /// Entry of a number; the text, keys and buttons go to the view model.
    /// </summary>
    public partial class NumericTextBoxView : Window
    {
        public NumericTextBoxView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cast on every read, so a DataContext replaced later is picked up.
        /// </summary>
        private NumericTextBoxViewModel ViewModel
        {
            get { return DataContext as NumericTextBoxViewModel; }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (ViewModel != null) ViewModel.OnTextChanged(sender, e);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (ViewModel != null) ViewModel.OnKeyBoardPressed(sender, e);
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null) ViewModel.OnOkClicked();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null) ViewModel.OnCancelClicked();
        }
    }
}
