namespace Foundation.Interfaces
{
    /// <summary>
    /// A rack or array of devices found on the network, and the explorer item that holds them.
    /// </summary>
    public interface IDiscoveredCollectionModel : IHaveKey<IVenueElementKey>, INameable
    {
        IVenueExplorerItem Container { get; set; }
    }
}
