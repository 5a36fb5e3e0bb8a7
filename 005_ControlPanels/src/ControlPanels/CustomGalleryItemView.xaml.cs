using System.Windows;
using System.Windows.Input;
using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// A custom panel's entry in the gallery: its image and name; a double click opens the panel,
    /// and its menu offers the item's actions.
    /// </summary>
    public partial class CustomGalleryItemView
    {
        private CustomGalleryItemModel Item
        {
            get { return DataContext as CustomGalleryItemModel; }
        }

        private void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Item != null)
                Item.DoAction(GalleryAction.DoubleClick);
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            var action = ((FrameworkElement)e.OriginalSource).DataContext;
            if (Item != null && action is GalleryAction)
                Item.DoAction((GalleryAction)action);
        }
    }
}
