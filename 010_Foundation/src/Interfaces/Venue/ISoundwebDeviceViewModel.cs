/*
 * A device view model that can also open a wire surface of a given type.
 */
using Caliburn.Micro;
using Foundation.Interfaces;
using Foundation.Events;

namespace Foundation.Interfaces.Venue
{
	public interface ISoundwebDeviceViewModel : IDeviceViewModel
	{
		void OpenWireSurface(WireSurfaceType surfaceType);
	}
}
