/*
 * Hands out successive device positions: each call returns the current point, then, when the
 * argument is an IDeviceInfo, moves Y down by its RackHeightUnits, truncated to an integer.
 */
using System.Windows;
using Foundation.Interfaces;

namespace PMComponents.ViewModels
{
	public class DefaultNextPosition : IDeviceCollectionNextPosition
	{
		private Point _pnt;

		public DefaultNextPosition()
		{
			_pnt = new Point(0,0);
		}

		public DefaultNextPosition(Point pnt)
		{
			_pnt = pnt;
		}

		public Point NextPosition(object deviceInfo)
		{
			var res = _pnt;
			var rdi = deviceInfo as IDeviceInfo;
			if (rdi != null)
			{
				_pnt.Y = (int)(_pnt.Y + rdi.RackHeightUnits);
			}

			return res;
		}
	}
}
