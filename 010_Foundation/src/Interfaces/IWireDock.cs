using System;
using System.Collections.Generic;
using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface outlining the contract for a <see cref="IConnector"/>
    /// for one end of a <see cref="IWireModel"/>.
    /// </summary>
    public interface IWireDock : IWiringObjectBase, ILogicConnector, INeedContext<IWirableObject>
    {
        /// <summary>
        /// Gets the default name.
        /// </summary>
        string DefaultName { get; }

        /// <summary>
        /// Proposes a dock location while a group is being moved and returns the location that was
        /// actually accepted.
        /// </summary>
        Point DoLocationChange(Point location, IList<IVenueElementKey> keysOfObjectsBeingMoved);

        /// <summary>
        /// Gets or sets the location from the <see cref="IConnector"/>.
        /// </summary>
        Point Location { get; set; }

        /// <summary>
        /// Gets or sets the key used when injecting display string into the event log.
        /// </summary>
        UInt64 SignalNamingKey { get; set; }

        /// <summary>
        /// Gets the <see cref="DockTypes"/> for this instance.
        /// </summary>
        DockTypes DockType { get; }

        /// <summary>
        /// Gets the set of attached way points.
        /// </summary>
        System.Collections.Generic.IEnumerable<IWayPoint> AttachedWayPoints { get; }

        /// <summary>
        /// Gets a value indicating whether occupied.
        /// </summary>
        bool Occupied { get; }

        /// <summary>
        /// Gets a value indicating whether or not this instance is connected.
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Gets a value indicating whether or not the IconnectorViewModel for this Wire Dock is 
        /// current marked for something.
        /// </summary>
        bool MarkedState { get; }

        /// <summary>
        /// Gets a value indicating whether or not this instance is in a state
        /// that is valid for a connection to be made.
        /// </summary>
        bool IsValidConnection { get; }

        /// <summary>
        /// Gets or sets the mute state variable for this wire dock.
        /// </summary>
        ushort? MuteSV { get; set; }
        
        /// <summary>
        /// Determine if a way point has docked.
        /// </summary>
        /// <param name="wayPoint">Way point in question.</param>
        /// <returns>True if given point has docked.</returns>
        bool Contains(IWayPoint wayPoint);

        /// <summary>
        /// Method used to dock a waypoint.
        /// </summary>
        /// <param name="wayPoint">Way point to dock.</param>
        /// <returns>Returns true if docking is a valid operation and therefore proceed to make the required connnection.</returns>
        bool Dock(IWayPoint wayPoint);

        /// <summary>
        /// Method used to undock a waypoint via the Iwaypoint reference.
        /// </summary>
        /// <param name="wayPoint">Way point to dock.</param>
        void UnDock(IWayPoint wayPoint);

        /// <summary>
        /// Method used to undock a waypoint via the VenueElementKey.
        /// </summary>
        /// <param name="wayPointKey">WayPoints Key that now must be undocked.</param>
        void UnDock(IVenueElementKey wayPointKey);

        /// <summary>
        /// Method used to update the BuddyWireDock so that it won't need any Unique data.
        /// </summary>
        /// <param name="isDocked">is This wire Dock docked.</param>
        void UpdateBuddyWireDock(bool isDocked);

        /// <summary>
        /// Marks the dock as already visited during a signal-following traversal, which keeps loops
        /// in the wiring from being followed forever. Clear it before each new traversal.
        /// </summary>
        bool SignalFollowingVisited { get; set; }
    }
}
