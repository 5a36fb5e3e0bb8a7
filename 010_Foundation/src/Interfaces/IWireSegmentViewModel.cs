using System.Windows;
using System.Windows.Media;

namespace Foundation.Interfaces
{
    public interface IWireSegmentViewModel : IWirePieceViewModel
    {
        /// <summary>
        /// Gets the underlying model instance.
        /// </summary>
        IWireSegment Model { get; }

        /// <summary>
        /// Gets the start point of the segment.
        /// </summary>
        Point StartPoint { get; }

        /// <summary>
        /// Gets the end point of the segment.
        /// </summary>
        Point EndPoint { get; }

        /// <summary>
        /// Gets the midpoint of the segment.
        /// </summary>
        Point MidPoint { get; }

        /// <summary>
        /// Gets the thickness of the segment.
        /// </summary>
        double Thickness { get; }

        /// <summary>
        /// Gets the Pen to be used when drawing the segment.
        /// </summary>
        Pen Pen { get; }

        /// <summary>
        /// Handles the start of a DragDelta operation.
        /// </summary>
        void HandleMouseDown();

        /// <summary>
        /// Method to handle a wire segmentDrag operation complete.
        /// </summary>
        void HandleMouseUp();

        /// <summary>
        /// Handles the continuation of a DragDelta operation.
        /// </summary>
        /// <param name="e">The DragDelta event arguments.</param>
        void HandleDragDelta(System.Windows.Controls.Primitives.DragDeltaEventArgs e);

        /// <summary>
        /// Gets the size of the midpoint.
        /// </summary>
        Size MidPointSize { get; }
    }
}
