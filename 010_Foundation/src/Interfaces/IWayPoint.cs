using System.Collections.Generic;
using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Representation of a wire way point that can be docked to a <see cref="IWireDock"/>.
    /// </summary>
    public interface IWayPoint : IWirePieceBase, IVectorMovable
    {
        /// <summary>
        /// Gets or sets the location of the IWayPoint.
        /// </summary>
        Point Location { get; set; }
        
        /// <summary>
        /// Gets an <see cref="IEnumerable{T}"/> of unique <see cref="IWireSegment"/>s attached to this instance.
        /// </summary>
        IEnumerable<IWireSegment> AttachedSegments { get; }

        /// <summary>
        /// Gets a value indicating whether true if the point is both docked and
        /// the wire is not disconnected.
        /// </summary>
        /// <returns>true if docked; otherwise false.</returns>
        bool IsDocked { get; }

        /// <summary>
        /// Request that this way point dock with the associated <see cref="IWireDock"/>
        /// </summary>
        /// <param name="wireDock">Wire dock where we can potentially dock this way point.</param>
        /// <returns>true if this is a valid dock request; false if not.</returns>
        bool AcceptDockRequest(IWireDock wireDock);

        /// <summary>
        /// Request that this <see cref="IWayPoint"/> update its location <remarks>This method comes
        /// before all of the calls to notify this instance of having been docked or undocked from the
        /// <paramref name="requester"/>.</remarks>
        /// </summary>
        /// <param name="requester">The <see cref="IWireDock"/> requesting the location update.</param>
        /// <param name="_location">The new location.</param>
        void RequestDirectLocationUpdate(IWireDock requester, Point _location);

        /// <summary>
        /// Notifies the implementing class that a request was issued to have this <see cref="IWayPoint"/>
        /// remove the relationship with the supplied <see cref="IWireDock"/> parameter.
        /// </summary>
        /// <param name="wireDock">The dock from which the IWayPoint should stop associating.</param>
        void NotifyOfUndocking(IWireDock wireDock);

        /// <summary>
        /// Queries for the <see cref="IWireDock"/> which this <see cref="IWayPoint"/> has
        /// docked to.
        /// </summary>
        /// <returns>Returns the <see cref="IWireDock"/> this instance is docked to.</returns>
        IWireDock DockedTo();

        /// <summary>
        /// Merges the current <see cref="IWayPoint"/> into the instance supplied as a parameter.
        /// </summary>
        /// <param name="pt">Resultant point all of the other's associations get transfered to.</param>
        void MergeInto(IWayPoint pt);

        /// <summary>
        /// Gets a value indicating whether or not this way point is at a Y split point.
        /// </summary>
        bool IsYSplit { get; }

        /// <summary>
        /// Gets a value indicating whether or not this waypoint is linked to the beginning dock.
        /// </summary>
        bool IsLinkedToBeginningDock { get; }

        #region Properties

        /// <summary>
        /// Gets the <see cref="DockTypes"/> that defines the manner in which this <see cref="IWayPoint"/>
        /// is docked to its <see cref="IWireDock"/>.
        /// </summary>
        DockTypes DockType { get; }
        
        #endregion

        #region Events

        /// <summary>
        /// Notifies the parent <see cref="IWireModel"/> that it needs to be deleted because all of its pieces
        /// have been destroyed.
        /// </summary>
        event PoDeletedEventHandler WirableObjectDeletedEvent;

        /// <summary>
        /// Notifies the parent <see cref="IWireModel"/> that it needs to be deleted because all of its pieces
        /// have been destroyed.
        /// </summary>
        void WirableObjectDeletedTrigger();

        #endregion

        /// <summary>
        /// Gets the <see cref="IWireSegmentContainer"/> to which this <see cref="IWayPoint"/> belongs.
        /// </summary>
        IWireSegmentContainer ContainerWire { get; }

        /// <summary>
        /// Gets a value indicating whether or not this instance is an endpoint.
        /// </summary>
        bool IsEndPoint { get; }
    }
}
