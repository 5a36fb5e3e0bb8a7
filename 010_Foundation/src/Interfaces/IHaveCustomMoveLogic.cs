using System.Collections.Generic;
using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Allows objects to have customized logic around when things with the IMovable interface are moved.
    /// This was implemented because of a desire to take an item that wanted to move, and even been dragged
    /// out of the datapanel by the user, but which we don't actually want to go anywhere, but we do
    /// want it to trigger events when movement is requested by nudging buttons and via arrow keys.
    /// </summary>
    public interface IHaveCustomMoveLogic : IMovable
    {
        /// <summary>
        /// Receives the whole moving set and the target point, and may choose not to move.
        /// </summary>
        void CustomMove(IList<IMovable> itemsBeingMoved, Point newLocation);
    }
}
