namespace Foundation.Interfaces
{
    public interface IRoomSelectionAndHighlightingService
    {
        void HighlightTheseRooms(System.Collections.Generic.IEnumerable<IVenueElementKey> roomKeys);

        void RemoveHighlighting();
    }
}
