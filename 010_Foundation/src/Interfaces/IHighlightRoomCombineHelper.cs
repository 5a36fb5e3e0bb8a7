/*
 * Highlights the rooms for a partition button or the partitions for a room, and clears earlier
 * highlights.
 */
namespace Foundation.Interfaces
{
    public interface IHighlightRoomCombineHelper
    {
        void HighlightRoomsForPartition(IQSurfacePartitionButtonViewModel partitionButtonViewModel);

        void HighlightPartitionsForRoom(IVenueElementKey roomKey);

        void ClearOldHighlights();
    }
}
