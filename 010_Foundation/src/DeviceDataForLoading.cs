/*
 * Holds a venue device, a path and venue data together; all three are set once by the constructor.
 */
namespace Foundation
{
	public class DeviceDataForLoading
	{
		public Interfaces.IVenueDevice Device { get; private set; }
		public string Path { get; private set; }
		public VenueData VenueData { get; private set; }

		public DeviceDataForLoading(Interfaces.IVenueDevice device, string path, VenueData venueData)
		{
			this.Device = device;
			this.Path = path;
			this.VenueData = venueData;
		}
	}
}
