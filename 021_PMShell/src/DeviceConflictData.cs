/*
 * Groups a venue device, a path string and a VenueData value into one struct, filled field by
 * field by its constructor.
 */
using Foundation;
using Foundation.Interfaces;

namespace PMShell
{
    public struct DeviceConflictData
    {
        public IVenueDevice Device;
        public string Path;
        public VenueData VenueData;

        public DeviceConflictData(IVenueDevice d, string p, VenueData vData)
        {
            Device = d;
            Path = p;
            VenueData = vData;
        }
    }
}
