namespace PMShell.Views
{
    using System.Windows;
    using PMShell.ViewModels;

    /// <summary>
    /// The main window: the ribbon above, the docking area for the screens, the info bar below.
    /// The docking area tells the shell of each pane it adds and activates.
    /// </summary>
    public partial class PMShellView : Window
    {
        public PMShellView()
        {
            InitializeComponent();
            DockManager.NewPane += (s, e) => Shell?.NewPaneAdded(s, e);
            DockManager.PaneActivated += (s, e) => Shell?.ActivePaneChanged(s, e);
        }

        private PMShellViewModel Shell => DataContext as PMShellViewModel;
    }
}
