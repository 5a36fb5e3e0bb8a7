/*
 * Shows the tree of permissible resources built by
 * SelectPermissionsViewModel.CreatePermissibleResource, owned by the main window. The button
 * closes it with a positive result, and the help command opens the access-control help topic.
 */
using System.Windows;
using System.Windows.Input;
using PMAccessControl;
using Utilities;

namespace PMComponents
{
    public partial class SelectPermissionsDialog : Window
    {
        #region Commands
        public static RoutedCommand HelpCommand = new RoutedCommand();
        #endregion

        #region Constructor
        public SelectPermissionsDialog()
        {
            InitializeComponent();
            tree.ItemsSource = SelectPermissionsViewModel.CreatePermissibleResource();

            // set owner
            if (Application.Current != null)
                Owner = Application.Current.MainWindow;
        }
        #endregion

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true makes ShowDialog return true to the caller.
            DialogResult = true;
            Close();
        }

        #region Command Events
        private void HelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Show help manual
            System.Windows.Forms.Help.ShowHelp(null, TeltaNexApplication.PerformanceManagerHelpNamespace, "/Tools/Access_Control.htm");
        }
        #endregion
    }
}
