namespace PMShell
{
    using Foundation.Interfaces;

    /// <summary>
    /// The window manager's device window service; its interface asks for nothing yet.
    /// </summary>
    public class DeviceWindowHelper : IDeviceWindowHelper
    {
    }
}
