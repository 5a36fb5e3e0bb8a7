/*
 * Deletes venue objects with their groups on a venue surface and returns a bool, or removes
 * elements with undo and alias-removal flags.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IDeleteContainer
    {
        bool DeleteElementsWithGroups(List<IVenueObject> venueObjects, IPMVenueViewModel surface);
        void RemoveElements(List<IVenueObject> elements, bool addToUndo, bool removeAliases);
    }
}
