using System.Windows.Input;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Selection canvas mouse down; returning true marks the click as handled so the default
    /// handling is overridden.
    /// </summary>
    public interface IHaveMouseDownCallbackOnSelectionCanvas
    {
        /// <summary>
        /// If listeners subscribe to this method they receive a mouse button event arg
        /// when the subscriber's owner is clicked. The event arg contains the mouse position at the time
        /// of the mouse down event.
        /// </summary>
        /// <param name="e">Event args of the mouse listener.</param>
        /// <returns>Whether the click was handled or not.</returns>
        bool HandleSelectionCanvasMouseDown(MouseButtonEventArgs e);
    }
}
