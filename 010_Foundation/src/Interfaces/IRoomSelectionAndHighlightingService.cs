/*
 * Highlights and selects rooms on the surface, picked by their venue element keys. Highlighting
 * and selecting are separate calls, and two highlight calls take in ungrouped rooms, one of them
 * together with the given keys.
 */
namespace Foundation.Interfaces
{
    public interface IRoomSelectionAndHighlightingService
    {
        void HighlightTheseRooms(System.Collections.Generic.IEnumerable<IVenueElementKey> roomKeys);

        void RemoveHighlighting();

        void DeselectEverythingOnSurface();

        void HighlightOnlyUngroupedRooms();

        void HighlightUngroupedRoomsAndThese(System.Collections.Generic.IEnumerable<IVenueElementKey> roomKeys);

        void SelectTheseRoomsOnSurface(System.Collections.Generic.IEnumerable<IVenueElementKey> roomKeys);
    }
}
