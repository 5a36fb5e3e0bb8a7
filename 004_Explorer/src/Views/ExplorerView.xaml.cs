using System.ComponentModel.Composition;
using System.Windows;
using Foundation.Events;
using Caliburn.Micro;

namespace Explorer.Views
{
    public partial class ExplorerView
    {
        public ExplorerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the bring-into-view request on every TreeViewItem through the style in the
        /// view's resources.
        /// </summary>
        private void OnRequestBringIntoView(object sender, RoutedEventArgs e)
        {
            e.Handled = true;    //prevents the pane constantly scrolling to a selected node after we regain focus from ActiveDocPage
        }
    }
}
