using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Venue.ViewModels;
// Resharper disable UnusedParameter.Local

namespace Venue.Views
{
    /// <summary>
    /// ProductsView.xaml is a workspace for viewing and installing discovered products into the 
    /// current venue.
    /// </summary>
    public partial class ProductsView
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ProductsView()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Temporary hack to eliminate a nuisance messagebox and a crash.
        /// If you're down in a tree and you collapse it, the containing TreeVIewItem (also in the visual tree) will
        /// BringIntoView. I cannot find a way to disable this in the TreeView.
        /// It's also affecting some listboxes in the dialogs that open after a discover.
        /// The BringIntoView will choke on the collapsed items (whose height is zero) and complain about
        /// BringIntoView's Rect being Empty. Catch it and don't do it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRequestBringIntoView(object sender, RoutedEventArgs e)
        {
            // Marking the event handled stops the bring-into-view request from bubbling to the
            // TreeView, which would otherwise try to scroll to a zero-height collapsed item. The
            // XAML style attaches this handler to every TreeViewItem.
            e.Handled = true;
        }
    }
}
