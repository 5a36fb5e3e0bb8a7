using System.Windows.Input;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Wirable view model that shows a channel button and assignment text in grid columns. A click
    /// should only be acted on when CanClickChannelButton is true.
    /// </summary>
    public interface IWirableObjectWithChannelButton : IWirableViewModel
    {
        /// <summary>
        /// Gets the column in the grid that the channel button will be bound to.
        /// </summary>
        /// <value>The channel buttons grid column.</value>
        int GridColumn { get; }

        /// <summary>
        /// Gets the column in the grid that the assignment text will be bound to.
        /// </summary>
        /// <value>The assignment texts grid column.</value>
        int GridTextColumn { get; }

        /// <summary>
        /// Gets the channel button assignment text visibility.
        /// </summary>
        /// <value>The assignment text visibility.</value>
        bool AssignmentTextVisibility { get; }

        /// <summary>
        /// Gets a flag check to see whether or not the channel button can be clicked.
        /// </summary>
        /// <value>True if can be clicked, otherwise false.</value>
        bool CanClickChannelButton { get; }

        /// <summary>
        /// Event handler for when a user clicks one of the channel buttons.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="eventArgs">Event arguments from the mouse click.</param>
        void ChannelButtonClicked(object sender, MouseButtonEventArgs eventArgs);
    }
}
