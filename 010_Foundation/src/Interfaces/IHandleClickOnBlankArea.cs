using System.Windows.Input;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Used for making OAMButtons that want a given (specialized)
    /// OAM action to occur when a left mouse button is clicked
    /// on the blank area of the control--only works when the owner
    /// overrides the HandleSelectionCanvasMouseDown in instances where
    /// they want the default to occur, such as in the NodeViewModel
    /// where the base operation is the ability to drag the thing around, because
    /// the it is subclassable and might otherwise be locked. So adding a small
    /// piece of executable logic on the outside of the node with the following method can
    /// allow for it.
    /// </summary>
    public interface IHandleClickOnBlankArea
    {
        /// <summary>
        /// If listeners subscribe to this method they receive a mouse button event arg
        /// when the subscriber's owner is clicked.
        /// </summary>
        /// <param name="e">Event args of the mouse listener.</param>
        /// <returns>Whether the click was handled or not.</returns>
        bool HandleClickOnEmptyArea(MouseButtonEventArgs e);
    }
}
