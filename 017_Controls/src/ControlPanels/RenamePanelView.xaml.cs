/*
 * Code-behind of a rename window that forwards text edits, key presses and OK/Cancel clicks to the
 * RenamePanelViewModel in DataContext. Each handler reads DataContext anew and does nothing while
 * it is absent or of another type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ControlPanels
{
    /// <summary>
    /// Entry of a new name; the text, keys and buttons go to the view model.
    /// </summary>
    public partial class RenamePanelView : Window
    {
        public RenamePanelView()
        {
            InitializeComponent();
        }

        private RenamePanelViewModel ViewModel
        {
            get { return DataContext as RenamePanelViewModel; }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Passes the text box's current text, not the event arguments.
            if (ViewModel != null) ViewModel.TextChanged(nameTextbox.Text);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (ViewModel != null) ViewModel.KeyDown(sender, e);
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null) ViewModel.OkClicked();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null) ViewModel.CancelClicked();
        }
    }
}
