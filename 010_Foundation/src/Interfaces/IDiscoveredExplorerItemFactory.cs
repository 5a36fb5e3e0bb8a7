namespace Foundation.Interfaces
{
    /// <summary>
    /// Makes the explorer items of devices found on the network and of their containers.
    /// </summary>
    public interface IDiscoveredExplorerItemFactory
    {
        IVenueExplorerItem CreateDiscoveredDeviceExplorerItem(IDetectedNode node, ILocateDiscoveredDevices locateHelper);
        IVenueExplorerItem CreateDiscoveredContainerExplorerItem(IVenueData venueData);
    }
}
