namespace Foundation.Interfaces
{
    /// <summary>
    /// Makes the explorer item of a venue element.
    /// </summary>
    public interface IExplorerItemFactory
    {
        IVenueExplorerItem CreateVenueExplorerItem(IVenueElementKey key);
    }

    /// <summary>
    /// Turns the locate light of a discovered device on or off.
    /// </summary>
    public interface ILocateDiscoveredDevices
    {
        void LocateDevice(ushort address, bool locate, bool checkAutoLocate);
    }
}
