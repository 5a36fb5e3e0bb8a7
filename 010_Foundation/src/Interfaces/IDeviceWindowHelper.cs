/*
 * Gets a venue device's view model, or opens the view for that device.
 */
namespace Foundation.Interfaces
{
    public interface IDeviceWindowHelper
    {
        IDeviceViewModel GetDevice(IVenueDevice device);

        void ShowDeviceView(IVenueDevice device);
    }
}
