using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface outlining the contract for a wire.
    /// </summary>
    public interface IWireModel : IWireSegmentContainer, IWiringObjectBase, ILinqXml, IVisible, IHaveAssociatedSurface, IHaveDelayedSerialization
    {
        /// <summary>
        /// Gets the ordered list of way points attached to this instance.
        /// </summary>
        IList<IWayPoint> WayPoints { get; }

        /// <summary>
        /// Gets the ordered list of segments attached to this instance.
        /// </summary>
        IList<IWireSegment> Segments { get; }

        /// <summary>
        /// Gets a collection of waypoints in this <see cref="IWireModel"/> that serve as actual
        /// end points.
        /// </summary>
        IEnumerable<IWayPoint> EndPoints { get; }

        /// <summary>
        /// Gets the set of docked points.
        /// </summary>
        IEnumerable<IWireDock> DockedPoints { get; }

        #region Useful Properties

        /// <summary>
        /// Gets a property telling us whether or not we have been fully constructed yet.
        /// <remarks>This is required to support the wire editing process and get around a few problems
        /// we might have.</remarks>
        /// </summary>
        bool IsWireEmpty { get; }

        /// <summary>
        /// Gets a property telling whether or not this wire is a data wire or an analog/logic wire.
        /// </summary>
        bool IsDataWire { get; }

        /// <summary>
        /// Gets whether or not data wire has its system completed...its InputDock, OutputDock and WayPoints.
        /// </summary>
        bool IsDataWireCompleted { get; }
        #endregion //Useful Properties

        #region Eventing

        /// <summary>
        /// Event to be invoked when a way point is added.
        /// </summary>
        event WayPointEvent WayPointAdded;

        /// <summary>
        /// Event to be invoked when a way point is removed.
        /// </summary>
        event WayPointEvent WayPointRemoving;

        /// <summary>
        /// Event to be invoked when a segment is added.
        /// </summary>
        event SegmentEvent SegmentAdded;

        /// <summary>
        /// Event to be invoked when a segment is removed.
        /// </summary>
        event SegmentEvent SegmentRemoving;

        /// <summary>
        /// Example this event gets fired whenever all the waypoints and docks have been
        /// deserialized and the wire is complete.
        /// </summary>
        event WireMovedEvent WireMoved;

        /// <summary>
        /// Initializing logic for a wire, when all waypoint locations, and the input and output locations
        /// are being reinstated.
        /// </summary>
        event WireCompletionChangedEvent WireCompletionChanged;

        /// <summary>
        /// Signals that a wire has been merged.
        /// </summary>
        event WireMergedEvent WireMerged;

        /// <summary>
        /// This event gets fired whenever we want to change the feedback select
        /// of a connector.  This is used with OnlineHelp.
        /// </summary>
        event WireFeedbackSelectionChangedEvent OnWireFeedbackSelectionChangedEvent;

        #endregion //Eventing

        /// <summary>
        /// Gets or Sets the <see cref="IWireConnectionSet"/> associated wit this instance.
        /// </summary>
        IWireConnectionSet UnsafeGetWireConnections();

        /// <summary>
        /// Method that allows the client to set the active <see cref="IWireConnectionSet"/> for this wire.
        /// </summary>
        /// <param name="value">The new active <see cref="IWireConnectionSet"/>.</param>
        void UnsafeSetWireConnections(IWireConnectionSet value);
    }
}
