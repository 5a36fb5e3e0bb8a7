namespace Foundation.Interfaces
{
    using System.Windows;

    /// <summary>
    /// Wire creation and removal are reported through the inherited WireCreated and WireRemoving
    /// events.
    /// </summary>
    public interface IWiringFactory : IWiringChangeBroadcaster
    {
        /// <summary>
        /// Creates a new wire without dependency on a wire-surface.  After calling
        /// this method, the wire will exist, but will not be displayed on a surface.
        /// </summary>
        /// <param name="associatedSurface">The key for a surface that the wire should be displayed on.</param>
        /// <param name="isPolygonal">Whether or not the wire is polygonal.</param>
        /// <returns>A wire.</returns>
        IWireModel MakeWire(IWireSurfaceScreenKey associatedSurface, bool isPolygonal = false);

        /// <summary>
        /// Adds a waypoint, which creates a wire-segment.
        /// </summary>
        /// <param name="location">Where to put the waypoint.</param>
        /// <param name="segContainer">What wire the waypoint belongs to.</param>
        /// <returns>The new waypoint</returns>
        IWayPoint AddWayPoint(Point location, IWireModel segContainer);

        /// <summary>
        /// Connects two wire-segments.
        /// </summary>
        /// <param name="p1">1 endpoint.</param>
        /// <param name="p2">The other endpoint.</param>
        /// <param name="segContainer">The owner of the segment.</param>
        /// <returns>The new segment.</returns>
        IWireSegment AddWireSegment(IWayPoint p1, IWayPoint p2, IWireModel segContainer);

        /// <summary>
        /// Connects two waypoints, and creates waypoints to do it.
        /// </summary>
        /// <param name="location1">Location for the 1st waypoint.</param>
        /// <param name="location2">Location for the 2nd waypoint.</param>
        /// <param name="wire">The owner of the segment.</param>
        /// <returns>The new segment.</returns>
        /// 
        /// <remarks>
        /// Extricated from <see cref="AddWayPoint(Point ,IWireModel)"/> for use by the split-segment method.
        /// </remarks>
        IWireSegment AddWireSegmentFromScratch(Point location1, Point location2, IWireModel wire);

        /// <summary>
        /// Merges two wires.
        /// </summary>
        /// <param name="wire1">The wire to merge into.</param>
        /// <param name="wire2">The wire that was merged into the other.</param>
        /// <returns>The <see cref="IMergingWire"/> set.</returns>
        IMergingWire MergeWires(IWireModel wire1, IWireModel wire2);

        /// <summary>
        /// Splits a wire-segment by inserting a waypoint into it, which creates 2 wires.
        /// </summary>
        /// <param name="location">Where to put the waypoint.</param>
        /// <param name="wire">Which wire to split.</param>
        /// <param name="segment">Which wire-segment to split.</param>
        void SplitSegment(Point location, IWireModel wire, IWireSegment segment);
    }
}
