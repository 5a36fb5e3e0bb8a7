namespace PMShell
{
    using Foundation;
    using Foundation.Interfaces;
    using Explorer.Models;

    public interface IExplorerItemFactory
    {
        IVenueExplorerItem CreateVenueExplorerItem(IVenueElementKey key);
    }

    public interface ICombinableGroupExplorerItemFactory
    {
    }

    public interface IDiscoveredExplorerItemFactory
    {
        IVenueExplorerItem CreateDiscoveredDeviceExplorerItem(IDetectedNode node, ILocateDiscoveredDevices locateHelper);

        IVenueExplorerItem CreateDiscoveredContainerExplorerItem(IVenueData venueData);
    }
}
