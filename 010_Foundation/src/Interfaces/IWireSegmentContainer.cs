using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A contract for all objects involved in wiring.
    /// </summary>
    public interface IWireSegmentContainer : IHaveKey<IVenueElementKey>
    {
        /// <summary>
        /// Updates the smallest possible bounding rectangle known to encompass all pieces of
        /// this wire.
        /// </summary>
        void UpdateBoundingBox();

        /// <summary>
        /// Method to update whether or not we have a valid wire.
        /// </summary>
        void UpdateCompletionState();

        /// <summary>
        /// Gets the bounding rectangle of:
        /// (all <see cref="IConnector"/>s)
        /// and
        /// (all <see cref="IWayPoint"/>s)
        /// and
        /// (all <see cref="IWireSegment"/>s)
        /// inside of this instance.
        /// </summary>
        Rect BoundingBox { get; }

        /// <summary>
        /// Gets a value indicating whether or not you have both an input and output
        /// attached.
        /// </summary>
        bool IsWirePartiallyComplete { get; }

        /// <summary>
        /// Gets a value indicating whether or not it's a valid data wire.
        /// </summary>
        bool IsWireComplete { get; }

        /// <summary>
        /// Gets whether or not wire is a polygon, typically data wires.
        /// </summary>
        bool IsPolygonal { get; }

        /// <summary>
        /// Gets whether or not our wire is linked to a beginning dock.
        /// </summary>
        bool HasBeginningDock { get; }

        /// <summary>
        /// Removes the given segment.
        /// </summary>
        /// <param name="seg">Segment to remove.</param>
        void RemoveSegment(IWireSegment seg);

        /// <summary>
        /// Removes the given wayPoint.
        /// </summary>
        /// <param name="wp">WayPoint to remove.</param>
        void RemoveWayPoint(IWayPoint wp);

        /// <summary>
        /// Adds the given <see cref="IWireSegment"/> to this <see cref="IWireModel"/>.
        /// </summary>
        /// <param name="seg">Segment to add.</param>
        void AddWireSegment(IWireSegment seg);

        /// <summary>
        /// Adds a <see cref="IWayPoint"/> to this <see cref="IWireModel"/>.
        /// </summary>
        /// <param name="wp">WayPoint to add.</param>
        void AddWayPoint(IWayPoint wp);

        /// <summary>
        /// Inserts a way point at a position in the ordered way point list, keeping the order of
        /// the wire.
        /// </summary>
        void InsertWayPoint(int insertIndex, IWayPoint wp);

        /// <summary>
        /// Event to be invoked when a wire is added.
        /// </summary>
        event WireContainerChangingEvent ContainerChanging;

        /// <summary>
        /// Removes any duplicate way points from the wire segment.
        /// </summary>
        void RemoveDuplicateWaypoints();

        /// <summary>
        /// Called after the wire is changing and the final use/change/update is assigned.
        /// </summary>
        void MergeFinished(bool areThereAnyNewConnections);

        /// <summary>
        /// Determines if the wire should be feedback selected.
        /// </summary>
        /// <param name="isFeedbackSelection">Whether or not it's feedback selected.</param>
        void FeedbackSelection(bool isFeedbackSelection);
    }
}
