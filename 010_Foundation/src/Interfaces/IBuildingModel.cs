using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A building is a room model that also has floors, a ground floor and a grid.
    /// </summary>
    public interface IBuildingModel : IRoomModel
    {
        /// <summary>
        /// The floor events let views track changes without polling Floors.
        /// </summary>
        event FloorsModified FloorAdded;
        event FloorsModified FloorRemoved;
        event GroundFloorModified GroundFloorChanged;
        event System.EventHandler GridChanged;
        event System.EventHandler FloorsSorted;

        /// <summary>
        /// The undo-aware way to change this is SetGroundFloorKeyWithUndo.
        /// </summary>
        IVenueElementKey GroundFloorKey { get; set; }

        IEnumerable<IRoomCollectionModel> Floors { get; }

        /// <summary>
        /// Get the index of the floor as presented in the Locations Explorer Tab (where 0 is the top floor, 1 is the second from the top floor, ...)
        /// </summary>
        int GetFloorOrderIndex(IVenueElementKey floorKey);
        /// <summary>
        /// Historical and non-historical floor orders are kept apart; pick the one the caller
        /// needs.
        /// </summary>
        IReadOnlyList<IVenueElementKey> GetNonHistoricalFloorOrder();
        IReadOnlyList<IVenueElementKey> GetHistoricalFloorOrder();
        /// <summary>
        /// Sets the order used by GetFloorOrderIndex, where index 0 is the top floor.
        /// </summary>
        void SetFloorOrder(List<IVenueElementKey> sortedFloors);

        int FloorCount { get; }
        /// <summary>
        /// The grid dimensions are unsigned, so they cannot be negative.
        /// </summary>
        uint GridColumns { get; set; }
        uint GridRows { get; set; }
        /// <summary>
        /// Stored in whole degrees.
        /// </summary>
        int DegreesRotation { get; set; }
        double RoomScaleFactor { get; set; }
        /// <summary>
        /// Records an undo step, unlike setting GroundFloorKey directly.
        /// </summary>
        void SetGroundFloorKeyWithUndo(IVenueElementKey newFloorKey);
    }
}
