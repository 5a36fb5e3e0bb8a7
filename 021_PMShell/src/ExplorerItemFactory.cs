/*
 * Turns a venue element key into the explorer item for the stored venue element.
 * CreateVenueExplorerItem looks the element up in the venue model and branches on what it is: a
 * device, a node collection or a resizable plain object, in that order. Devices get a
 * network-synchronization view model and a parent found among the explorer items already created.
 * Collections get a synchronization view model and no parent. Application mode decides between PM
 * and plain classes for devices and racks, and anything matching no branch yields null.
 */
using System;
using Caliburn.Micro;
using Explorer.Models;
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Storage.Models;
using Guid = System.Guid;


namespace PMShell
{
    public class ExplorerItemFactory : IExplorerItemFactory
    {
        private readonly IExplorer _explorer;
        private readonly IVenueModel _venueModel;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILayerConductor _layerConductor;
        private readonly INetworkSynchronizationVmFactory _netSyncVmFactory;
        private readonly IDeviceWindowHelper _deviceWindowHelper;
        private readonly IStateMachine _stateMachine;
        private readonly IWindowGovernor _windowGovernor;
        private readonly IPreferences _preferences;
        private readonly IWpfDeviceScreenManager _wpfDeviceScreenManager;
        private readonly IActiveDocumentTracker _activeDocumentTracker;
        private readonly IDiscoveryManager _discoveryManager;
        private readonly INodeAggregator _nodeAggregator;
        private readonly INodeEvents _nodeEvents;
        protected readonly IBehaviorStore _behaviorStore;

        public ExplorerItemFactory(IExplorer explorer, IVenueModel venueModel, IEventAggregator eventAggregator,
                                   ILayerConductor layerConductor, INetworkSynchronizationVmFactory netSyncVmFactory,
                                   IDeviceWindowHelper deviceWindowHelper, IStateMachine stateMachine,
                                   IWindowGovernor windowGovernor, IPreferences preferences,
                                   IWpfDeviceScreenManager wpfDeviceScreenManager,
                                   IActiveDocumentTracker activeDocumentTracker, IDiscoveryManager discoveryManager,
                                   INodeAggregator nodeAggregator, INodeEvents nodeEvents)
        {
            // Every dependency except stateMachine is checked, and a null one throws
            // ArgumentException rather than ArgumentNullException. stateMachine is stored even
            // when null.
            if (explorer == null || venueModel == null || eventAggregator == null ||
                layerConductor == null || netSyncVmFactory == null ||
                deviceWindowHelper == null || windowGovernor == null || 
                preferences == null || wpfDeviceScreenManager == null ||  activeDocumentTracker == null
                || discoveryManager == null || nodeAggregator == null || nodeEvents == null)
            {
                throw new ArgumentException("ExplorerItemFactory constructor");
            }
            _explorer = explorer;
            _venueModel = venueModel;
            _eventAggregator = eventAggregator;
            _layerConductor = layerConductor;
            _netSyncVmFactory = netSyncVmFactory;
            _deviceWindowHelper = deviceWindowHelper;
            _stateMachine = stateMachine;
            _windowGovernor = windowGovernor;
            _preferences = preferences;
            _wpfDeviceScreenManager = wpfDeviceScreenManager;
            _activeDocumentTracker = activeDocumentTracker;
            _discoveryManager = discoveryManager;
            _nodeAggregator = nodeAggregator;
            _nodeEvents = nodeEvents;
        }

        public IVenueExplorerItem CreateVenueExplorerItem(IVenueElementKey key)
        {
            // The three casts overlap, so order decides. A device is handled first and returns, a
            // collection comes next, and the resizable branch runs only for items that are
            // neither.
            var venueItem = _venueModel.Find(key);
            var venueDevice = venueItem as IVenueDevice;
            var collection = venueItem as INodeCollection;
            var resizable = venueItem as IResizableModel;
            object netSyncVM;
            IVenueExplorerItem parent;

            if (venueDevice != null)
            {
                // The parent is looked up through the explorer. So the parent's explorer item must
                // already exist, or the device gets whatever the explorer returns for a key it
                // does not hold.
                parent = GetParentItem(venueDevice);
                if (venueDevice is INode) //Test if item is network or non-network, and create the appropriate VM
                    netSyncVM = _netSyncVmFactory.CreateNodeSynchronization((venueDevice as INode).Address, NetworkSynchronizationType.None);
                else
                    netSyncVM = _netSyncVmFactory.CreateNonNetworkSynchronization(venueDevice.Key, NetworkSynchronizationType.None);

                // PM mode adds the node events service to the device item. Otherwise the same
                // services minus that one build a plain DeviceExplorerItem.
                if (ApplicationState.IsPerformanceManager)
                {
                    return new PMDeviceExplorerItem(venueDevice, parent, netSyncVM, _eventAggregator, _explorer,
                        _deviceWindowHelper, _stateMachine, _windowGovernor, _preferences, _wpfDeviceScreenManager, _activeDocumentTracker, 
                        _discoveryManager, _nodeAggregator, _nodeEvents);
                }
                else
                {
                    return new DeviceExplorerItem(venueDevice, parent, netSyncVM, _eventAggregator, _explorer,
                                                                  _deviceWindowHelper, _stateMachine, _windowGovernor,
                                                                    _preferences, _wpfDeviceScreenManager, _activeDocumentTracker,
                                                                    _discoveryManager, _nodeAggregator);
                }
            }
            // Collections are always created with a null parent, unlike devices and resizable
            // objects.
            if (collection != null)
            {
                netSyncVM = _netSyncVmFactory.CreateCollectionSynchronization(collection.Key, NetworkSynchronizationType.None);
                // Type tests run in order and the first match wins. A rack model gets a PM item
                // only when PM mode is on and it is a PMRackModel. Every other rack model, in
                // either mode, gets a plain RackExplorerItem.
                if (collection is RackModel)
                {
                    if (ApplicationState.IsPerformanceManager && collection is PMRackModel)
                    {
                        return new PMRackExplorerItem(collection, null, netSyncVM, _eventAggregator, _nodeEvents);
                    }
                    return new RackExplorerItem(collection, null, netSyncVM);
                }
                // ArrayModel is tested before PMArrayModel, so a collection that is both gets a
                // plain ArrayExplorerItem.
                if (collection is ArrayModel)
                {
                    return new ArrayExplorerItem(collection, null, netSyncVM);
                }
                if (collection is RoomModel)
                {
                    return new RoomExplorerItem(collection, null, _layerConductor, netSyncVM, _stateMachine);
                }
                // PMArrayModel and DistributedFill share one item type, whatever the application
                // mode.
                if (collection is PMArrayModel || collection is DistributedFill)
                {
                    return new PMArrayExplorerItem(collection, null, netSyncVM, _eventAggregator, _nodeEvents);
                }
            }
            else if (resizable != null)
            {
                parent = GetParentItem(resizable);
                return new SimpleExplorerItem(resizable, parent);
            }
            // Reached for a collection of none of the tested types. Also reached for a lookup
            // result that is none of the three interfaces, including a null result.
            return null;
        }

        /// <summary>
        /// Returns null for an item with no Parent. Otherwise it returns whatever the explorer
        /// holds for the parent's key.
        /// </summary>
        private IVenueExplorerItem GetParentItem(IVenueItem item)
        {
            IVenueExplorerItem parent = null;
            if (item.Parent != null)
            {
                IVenueElementKey parentKey = item.Parent.Key;
                parent = _explorer.FindVenueItemByKey(parentKey);
            }
            return parent;
        }
    }
}
