namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Opens the firmware update wizard and the networking wizard.
    /// </summary>
    public interface ILaunchNetworkingWindows
    {
        void LaunchFirmwareUpdate();
        void LaunchNetworkingWizard(bool showFirstPage, bool showDevices);
    }
}
