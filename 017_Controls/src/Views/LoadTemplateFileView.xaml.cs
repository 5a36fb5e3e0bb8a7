using System.Windows;
using System.Windows.Controls;

namespace Controls.Views
{
    /// <summary>
    /// Interaction logic for LoadTemplateFileView.xaml
    /// </summary>
    public partial class LoadTemplateFileView : UserControl
    {
        public LoadTemplateFileView()
        {
            InitializeComponent();
            // Hooked here because the named text box only exists after InitializeComponent.
            DescriptionTextBox.SelectionChanged += DescriptionTextBox_SelectionChanged;
        }

        /// <summary>
        /// If a selection was made. (since highlighting would show up) Cleared out the existing selection. 
        /// </summary>
        /// <param name="sender">TextBox</param>
        /// <param name="e">RoutedEventArgs</param>
        private void DescriptionTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Any selection is collapsed right away, so no text selection highlight is ever shown
            // in the description box. Setting the length raises the event again, and the check
            // stops that from repeating.
            if (DescriptionTextBox.SelectionLength != 0)
            {
                DescriptionTextBox.SelectionLength = 0;
            }

            e.Handled = true;
        }
    }
}
