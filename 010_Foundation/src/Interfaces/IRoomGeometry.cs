/*
 * Provides a room's shape as a WPF Geometry.
 */
using System.Windows.Media;

namespace Foundation.Interfaces
{
	public interface IRoomGeometry
	{
		Geometry RoomGeometry { get; }
	}
}
