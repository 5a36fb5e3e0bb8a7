namespace PMShell
{
    using Caliburn.Micro;
    using Foundation.Interfaces;

    /// <summary>
    /// The window manager's device window service: finds a device's view model in the venue by
    /// the device's key, and opens its device view.
    /// </summary>
    public class DeviceWindowHelper : IDeviceWindowHelper
    {
        public IDeviceViewModel GetDevice(IVenueDevice device)
        {
            return device == null ? null : IoC.Get<IFindDevice>().FindDevice(device.Key);
        }

        public void ShowDeviceView(IVenueDevice device)
        {
            IDeviceViewModel viewModel = GetDevice(device);
            if (viewModel != null)
            {
                viewModel.ShowDeviceView();
            }
        }
    }
}
