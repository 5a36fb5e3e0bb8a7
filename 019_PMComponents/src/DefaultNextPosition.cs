using Foundation;
using Foundation.Interfaces;
using System.Windows;
using Windows = System.Windows;

namespace PMComponents
{
    /// <summary>
    /// Hands out positions that stack down the Y axis by each device's rack height.
    /// </summary>
    public class DefaultNextPosition : IDeviceCollectionNextPosition
    {
        private Point _pnt;

        public DefaultNextPosition()
        {
            _pnt = new Point(0d, 0d);
        }

        public DefaultNextPosition(Point pnt)
        {
            _pnt = pnt;
        }
        /// <summary>
        /// Returns the current point and then advances it, so successive calls give, for example, Y
        /// values of 0, then 2 after a 2U device, then 3 after a 1U device.
        /// </summary>
        public Point NextPosition(object deviceInfo)
        {
            Point rv = _pnt;

            if (deviceInfo is IDeviceInfo)
            {
                // Objects that are not IDeviceInfo do not move the position, so the next caller
                // gets the same point again. The sum is truncated to a whole number.
                _pnt.Y = (int)(_pnt.Y + ((IDeviceInfo)deviceInfo).RackHeightUnits);
            }

            return rv;
        }
    }
}
