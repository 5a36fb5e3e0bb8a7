/*
 * Lets the user reorder list items by dragging. A preview mouse-down on an item records it as the
 * dragged item. Moves over items send the hover target and a half-height flag to the data
 * context's HandleHover, and mouse-up sends the same to HandleDrop, then ends the drag. The data
 * context must implement IGenericSorter. Moving over the list box with the button released
 * abandons any drag and clears both insert flags.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Foundation.Interfaces;

namespace Controls.Views
{
    /// <summary>
    /// Interaction logic for GenericSortingView.xaml
    /// </summary>
    public partial class GenericSortingView : UserControl
    {
        /// <summary>
        /// Non-null only between a mouse-down on an item and the next mouse-up or button release.
        /// </summary>
        private ContentControl _draggedItem;

        public GenericSortingView()
        {
            InitializeComponent();
        }

        public void OnPreviewMouseDownOnItem(object sender, RoutedEventArgs e)
        {
            _draggedItem = sender as ContentControl;
        }

        public void OnPreviewMouseUpOnItem(object sender, RoutedEventArgs e)
        {
            MouseButtonEventArgs dropEvent = e as MouseButtonEventArgs;
            ContentControl dropTarget = sender as ContentControl;
            if (_draggedItem != null)
            {
                // True when the pointer is in the upper half of the target, e.g. Y=10 on a 30-high
                // item gives 10 < 15, so true.
                var insertBelow = DetermineMouseUpIsAboveCenterOfListBoxItem(dropEvent, dropTarget);
                var sortableObject = this.DataContext as IGenericSorter;
                sortableObject.HandleDrop(dropTarget.Content, _draggedItem.Content, insertBelow);
            }
            _draggedItem = null;
        }

        public void OnPreviewMouseMoveOnItem(object sender, RoutedEventArgs e)
        {
            MouseEventArgs hoverEvent = e as MouseEventArgs;
            ContentControl intersectingItem = sender as ContentControl;
            IGenericSorter sortableObject = this.DataContext as IGenericSorter;

            if (_draggedItem != null)
            {
                var insertBelow = DetermineMouseUpIsAboveCenterOfListBoxItem(hoverEvent, intersectingItem);
                sortableObject.HandleHover(intersectingItem.Content, _draggedItem.Content, insertBelow);
            }
            else
            {
                // With no drag in progress, both insert markers are turned off.
                sortableObject.InsertBelow = false;
                sortableObject.InsertAbove = false;
            }

            e.Handled = true;
        }

        private bool DetermineMouseUpIsAboveCenterOfListBoxItem(MouseEventArgs e, ContentControl control)
        {
            var mousePositionRelativeToHostingListBoxItem = e.GetPosition(control);
            return mousePositionRelativeToHostingListBoxItem.Y < control.ActualHeight / 2;
        }

        private void ListBox_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var dropTarget = sender as ListBox;
                // While the button is held, this releases the list box's mouse capture so the item
                // under the pointer receives the move and up events.
                dropTarget.ReleaseMouseCapture();
            }
            else if (_draggedItem != null)
            {
                var sortableObject = this.DataContext as IGenericSorter;
                _draggedItem = null;
                sortableObject.InsertBelow = false;
                sortableObject.InsertAbove = false;
            }
        }
    }
}
