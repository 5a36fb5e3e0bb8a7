namespace Venue
{
    /// <summary>
    /// Opens device files into the selected devices and saves the selected device to a file.
    /// </summary>
    public interface IDeviceFileIO
    {
        void OpenDeviceFile();
        void SaveDeviceFile();
    }

    /// <summary>
    /// Whether the device file commands can run on the current selection.
    /// </summary>
    public interface IGuardDeviceFileIO
    {
        bool CanOpenDeviceFile { get; }
        bool CanSaveDeviceFile { get; }
    }
}
