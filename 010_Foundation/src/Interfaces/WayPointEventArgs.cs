using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The way point being added to or removed from a wire.
    /// </summary>
    public class WayPointEventArgs : EventArgs
    {
        public WayPointEventArgs(IWayPoint wayPoint)
        {
            WayPoint = wayPoint;
        }

        public IWayPoint WayPoint { get; private set; }
    }
}
