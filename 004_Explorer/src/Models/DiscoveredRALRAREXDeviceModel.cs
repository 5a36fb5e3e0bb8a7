using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Venue.ViewModels;

namespace Explorer.Models
{
    /// <summary>
    /// A discovered RALRAREX device: a venue device made from it takes the IO cards it reported.
    /// </summary>
    public class DiscoveredRALRAREXDeviceModel : DiscoveredDeviceModel, IDiscoveredDeviceWithCreationSettings
    {
        public DiscoveredRALRAREXDeviceModel(IDetectedNode node, INodeAggregator nodeAggregator)
            : base(node, nodeAggregator)
        {
        }

        /// <summary>
        /// Without reported cards the settings hold no card configuration.
        /// </summary>
        public IDeviceCreationSettings MakeDeviceCreationSettings()
        {
            KnownProcessingObjectTypes?[] cards = _node.GetIOCardData();
            return new NonConfigurableIOCardSettings(cards == null ? null : new IOCardConfiguration(cards)) { Name = Name };
        }
    }
}
