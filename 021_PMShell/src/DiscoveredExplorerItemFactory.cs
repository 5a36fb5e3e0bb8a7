/*
 * Builds explorer items for devices and containers found by network discovery. A device item is
 * attached to a container item that already exists in the explorer, found first by container name
 * and otherwise by container GUID, so container items must be created before their devices for the
 * link to form. Application mode picks between the PM and plain device item types, and the node
 * aggregator supplies each device's lock state.
 */
using System;
using Caliburn.Micro;
using Explorer.Models;
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;
using Guid = System.Guid;

namespace PMShell
{
    public class DiscoveredExplorerItemFactory : IDiscoveredExplorerItemFactory
    {
        protected readonly IExplorer _explorer;
        private INodeAggregator _nodeAggregator;
        private IEventAggregator _eventAggregator;
        private IDiscoveryManager _discoveryManager;
        private IVenueElementKeyFactory _keyFactory;
        private readonly IPMNodeCollectionManager _pmNCM;

        public DiscoveredExplorerItemFactory(IExplorer explorer, INodeAggregator nodeAggregator, IEventAggregator eventAggregator, IVenueElementKeyFactory keyFactory, IDiscoveryManager discoveryManager, IPMNodeCollectionManager pmNCM)
        {
            // Any null dependency throws ArgumentNullException, with the class name given as the
            // parameter name.
            if (explorer == null || nodeAggregator == null || eventAggregator == null || keyFactory == null || discoveryManager == null || pmNCM == null)
            {
                throw new ArgumentNullException("DiscoveredExplorerItemFactory");
            }
            _explorer = explorer;
            _nodeAggregator = nodeAggregator;
            _eventAggregator = eventAggregator;
            _keyFactory = keyFactory;
            _discoveryManager = discoveryManager;
            _pmNCM = pmNCM;
        }

        public IVenueExplorerItem CreateDiscoveredDeviceExplorerItem(IDetectedNode node, ILocateDiscoveredDevices locateHelper)
        {
            // RALRAREX devices get their own model type, chosen by class ID.
            IDiscoveredDeviceModel deviceModel = RALRAREXNodeIDHelpers.IsRALRAREXDevice(node.ClassID) 
                ? new DiscoveredRALRAREXDeviceModel(node, _nodeAggregator) 
                : new DiscoveredDeviceModel(node, _nodeAggregator);

            IVenueExplorerItem parent = null;
            // A container name takes priority over a container GUID. An Array container is
            // searched among array items and any other container type among rack items. With
            // neither a name nor a GUID set, the device gets a null parent.
            if (!string.IsNullOrEmpty(deviceModel.VenueData.ContainerName))
            {
                Type parentType = deviceModel.VenueData.ContainerType == DeviceContainerType.Array ?
                typeof(DiscoveredArrayExplorerItem) : typeof(DiscoveredRackExplorerItem);
                parent = _explorer.FindDiscoveredByName(deviceModel.VenueData.ContainerName, parentType);
            }
            else if (!deviceModel.VenueData.ContainerGuid.Equals(Guid.Empty))
            {
                // The GUID is turned into a compound-collection key the same way
                // CreateDiscoveredContainerExplorerItem builds one from the same venue data, which
                // lets this lookup reach that container's item.
                parent = (_explorer.FindDiscoveredByKey(_keyFactory.MakeKeyFromString(deviceModel.VenueData.ContainerGuid.ToString(), VenueElementKeyType.CompoundObjectCollection)));
            }

            DiscoveredDeviceExplorerItem item;
            if(ApplicationState.IsPerformanceManager)
            {
                item = new PMDiscoveredDeviceExplorerItem(deviceModel, parent, _eventAggregator, _pmNCM, locateHelper, _discoveryManager);
            }
            else
            {
                item = new DiscoveredDeviceExplorerItem(deviceModel, parent, _eventAggregator, locateHelper);
            }
            // Only the locate bit (the device flashing) is tested; other state bits are ignored here.
            if ((node.DeviceState & enDeviceState.enLocateOn) == enDeviceState.enLocateOn)
            {
                // IsFlashing is set only when the locate bit is on. Otherwise the item keeps
                // whatever value its constructor gave it.
                item.IsFlashing = true;
            }
            item.IsLocked = _nodeAggregator.IsDeviceLocked(node.NodeAddress);
            return item;
        }

        /// <summary>
        /// Makes a container item with no parent. A non-empty ContainerGuid yields a key made from
        /// that GUID, while an empty GUID gets a freshly made key on each call.
        /// </summary>
        public IVenueExplorerItem CreateDiscoveredContainerExplorerItem(IVenueData venueData) {

            IVenueElementKey key;
            if (!venueData.ContainerGuid.Equals(Guid.Empty))
                key = _keyFactory.MakeKeyFromString(venueData.ContainerGuid.ToString(), VenueElementKeyType.CompoundObjectCollection);
            else
                key = _keyFactory.MakeNewKey(VenueElementKeyType.CompoundObjectCollection);

            IDiscoveredCollectionModel collectionModel = new DiscoveredCollectionModel(key, venueData.ContainerName);
            switch(venueData.ContainerType) {
                case DeviceContainerType.Array:
                    return new DiscoveredArrayExplorerItem(collectionModel, null, _eventAggregator, _pmNCM, _discoveryManager);
                case DeviceContainerType.Rack:
                // Rack and every other container type, including Cluster and None, fall through to
                // a rack item.
                default:
                    return new DiscoveredRackExplorerItem(collectionModel, null, _eventAggregator, _pmNCM, _discoveryManager);
            }
        }

    }
}
