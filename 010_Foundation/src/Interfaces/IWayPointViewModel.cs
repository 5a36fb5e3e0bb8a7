using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Foundation.Interfaces
{
    /// <summary>
    /// View model for one way point of a wire. The mouse down, drag delta and mouse up handlers
    /// make up one drag, and are expected in that order.
    /// </summary>
    public interface IWayPointViewModel : IWirePieceViewModel, IVectorMovable, IMovable
    {
        /// <summary>
        /// Gets the <see cref="IWayPoint"/> with which this instance is associated as its data.
        /// </summary>
        IWayPoint Model { get; }

        /// <summary>
        /// Gets or sets the index this <see cref="IWayPoint"/> has within its parent
        /// wire's <see cref="IWireSegmentViewModel.StartPoint"/> collection.
        /// </summary>
        int Index { get; set; }

        /// <summary>
        /// Method to handle an object's mouse down event.
        /// </summary>
        void HandleMouseDown();

        /// <summary>
        /// Method to handle an object's mouse up event.
        /// </summary>
        void HandleMouseUp();

        /// <summary>
        /// Method to handle object's on drag event.
        /// </summary>
        /// <param name="e">Potentially required drag infomation.</param>
        void HandleDragDelta(DragDeltaEventArgs e);

        /// <summary>
        /// Method to handle object's on double click event.
        /// </summary>
        /// <param name="e">Potentially required drag infomation.</param>
        void HandleDoubleClick(MouseEventArgs e);

        /// <summary>
        /// Gets the visibility of the waypoint.
        /// </summary>
        Visibility Visibility { get; }
    }
}
