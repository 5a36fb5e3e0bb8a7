using Foundation.Interfaces;

namespace Explorer.Models
{
    /// <summary>
    /// A rack or array of discovered devices: its key, its name, and the explorer item that holds
    /// its devices.
    /// </summary>
    public class DiscoveredCollectionModel : IDiscoveredCollectionModel
    {
        public DiscoveredCollectionModel(IVenueElementKey key, string name)
        {
            Key = key;
            Name = name;
        }

        public IVenueElementKey Key { get; private set; }

        public string Name { get; set; }

        public IVenueExplorerItem Container { get; set; }
    }
}
