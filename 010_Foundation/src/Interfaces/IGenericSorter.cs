/*
 * Drag-and-drop reordering contract. The hover and drop handlers take the displaced item, the
 * dragged item and whether the pointer is above, and a generic view model exposes the sorted
 * result.
 */
using System.Collections.Generic;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IGenericSorter
    {
        bool InsertAbove
        { get; set; }

        bool InsertBelow
        { get; set; }

        void HandleDrop(object displacedItem, object draggedItem, bool clickAbove);

        void HandleHover(object displacedItem, object draggedItem, bool clickAbove);
    }

    public interface IGenericSortingViewModel<T> : IGenericSorter where T : class
    {
        IEnumerable<T> SortedItems { get; }
    }
}
