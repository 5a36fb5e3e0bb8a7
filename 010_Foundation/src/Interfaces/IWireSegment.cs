using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Abstraction for a piece of wire defined by two points.
    /// </summary>
    public interface IWireSegment : IWirePieceBase
    {
        #region Properties

        /// <summary>
        /// Gets the P1 value.
        /// </summary>
        IWayPoint P1 { get; }

        /// <summary>
        /// Gets the P2 value.
        /// </summary>
        IWayPoint P2 { get; }

        /// <summary>
        /// Gets the midpoint of this instance.
        /// </summary>
        Point MidPoint { get; }

        /// <summary>
        /// Gets a value indicating whether or not:
        /// it is horizontal.
        /// </summary>
        bool IsHorizontal { get; }

        /// <summary>
        /// Gets a value indicating whether or not:
        /// it is vertical.
        /// </summary>
        bool IsVertical { get; }

        /// <summary>
        /// Gets or sets the thickness of the current wire segment. (how wide it is).
        /// </summary>
        double Thickness { get; set; }
        #endregion //Properties

        /// <summary>
        /// Removes this instance.
        /// </summary>
        void Remove();

        /// <summary>
        /// Steals all of the endpoints from this <see cref="IWireSegment"/>, injects them into a collection
        /// and then calls the remove method on itself.
        /// </summary>
        void StealWayPointsAndDispose();
    }
}
