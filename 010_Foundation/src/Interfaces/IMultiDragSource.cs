/*
 * Exposes the selected items that can be dragged together, as a list of drag sources.
 */
using System.Collections.Generic;
using Foundation.Interfaces;

namespace Foundation.Interfaces
{
    public interface IMultiDragSource
    {
        List<IDragSource> SelectedDraggableItems { get; }
    }
}
