using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace Utilities.Collections
{
    /// <summary>
    /// Keeps the explorer's discovered tree in step with the devices found on the network: a
    /// device coming online gets its explorer item and an ExplorerItemDiscoveredMessage, one going
    /// offline is announced (removing, then removed) and taken out; name, state and custom
    /// attribute changes of a listed device are passed on as explorer messages, and a RALRAREX
    /// device's custom attributes become info rows under its item. It also locates
    /// the discovered devices selected in the explorer.
    /// </summary>
    public class DiscoveredVenueExplorerMediator : IStartupDependency, ILocateDiscoveredDevices, IDisposable
    {
        private readonly IDiscoveryManager _discoveryManager;
        private readonly IExplorer _explorer;
        private readonly IDiscoveredExplorerItemFactory _itemFactory;
        private readonly IEventAggregator _events;

        public DiscoveredVenueExplorerMediator(IDiscoveryManager discoveryManager, IExplorer explorer,
                                               IDiscoveredExplorerItemFactory itemFactory, IEventAggregator events)
        {
            if (discoveryManager == null || explorer == null || itemFactory == null || events == null)
                throw new ArgumentNullException("DiscoveredVenueExplorerMediator constructor");

            _discoveryManager = discoveryManager;
            _explorer = explorer;
            _itemFactory = itemFactory;
            _events = events;
        }

        public void Start()
        {
            _discoveryManager.NodeOnline += OnNodeOnline;
            _discoveryManager.NodeOffline += OnNodeOffline;
            _discoveryManager.NameChanged += OnNameChanged;
            _discoveryManager.DeviceStateChanged += OnDeviceStateChanged;
            _discoveryManager.CustomAttributeReceived += OnCustomAttributeReceived;
        }

        public void Dispose()
        {
            _discoveryManager.NodeOnline -= OnNodeOnline;
            _discoveryManager.NodeOffline -= OnNodeOffline;
            _discoveryManager.NameChanged -= OnNameChanged;
            _discoveryManager.DeviceStateChanged -= OnDeviceStateChanged;
            _discoveryManager.CustomAttributeReceived -= OnCustomAttributeReceived;
        }

        /// <summary>
        /// Locates the online device at the address; with the auto-locate check, only while
        /// auto-locate is on.
        /// </summary>
        public void LocateDevice(ushort address, bool locate, bool checkAutoLocate)
        {
            var node = OnlineNode(address) as INodeOperations;
            if (node == null)
                return;

            if (checkAutoLocate)
                node.LocateIfAutoLocateIsOn(locate);
            else
                node.Locate(locate);
        }

        /// <summary>
        /// The attribute's value as text: strings as they are, byte blocks as big-endian UTF-16
        /// without the trailing padding, numbers in the invariant culture.
        /// </summary>
        public static string ConvertRALRAREXAttributeToString(ExplorerCustomAttributesReceivedMessage message)
        {
            object value = message.Value;
            if (value == null)
                return string.Empty;

            var bytes = value as byte[];
            if (bytes != null)
                return Encoding.BigEndianUnicode.GetString(bytes).TrimEnd('\0');

            var formattable = value as IFormattable;
            if (formattable != null)
                return formattable.ToString(null, CultureInfo.InvariantCulture);

            return value.ToString();
        }

        private void OnNodeOnline(IDetectedNode node)
        {
            if (_explorer.FindItemByKey(node.Key, TreeItemType.Discovered) != null)
                return;

            var item = _itemFactory.CreateDiscoveredDeviceExplorerItem(node, this);
            _explorer.AddItemToStore(item, TreeItemType.Discovered, true, true);
            _events.Publish(new ExplorerItemDiscoveredMessage { Item = item });
        }

        private void OnNodeOffline(IDetectedNode node)
        {
            var item = _explorer.FindItemByKey(node.Key, TreeItemType.Discovered);
            if (item == null)
                return;

            _events.Publish(new ExplorerDiscoveredItemRemovingMessage { Key = node.Key });
            _explorer.RemoveItemFromStore(item, TreeItemType.Discovered, false, true);
            _events.Publish(new ExplorerDiscoveredItemRemovedMessage { Key = node.Key });
        }

        private void OnNameChanged(ushort nodeAddress, string name)
        {
            var node = OnlineNode(nodeAddress);
            if (node != null)
                _events.Publish(new ExplorerDiscoveredItemNameChangedMessage { Key = node.Key, NewName = name });
        }

        private void OnDeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
        {
            var node = OnlineNode(nodeAddress);
            if (node != null)
                _events.Publish(new ExplorerItemDeviceStateChangedMessage { Key = node.Key, DeviceState = deviceState });
        }

        private void OnCustomAttributeReceived(ushort deviceAddress, string className, ushort classID, ushort attributeID, byte hiQnetDatatype, object value)
        {
            var node = OnlineNode(deviceAddress);
            if (node == null)
                return;

            var message = new ExplorerCustomAttributesReceivedMessage { Key = node.Key, ClassID = classID, AttributeID = attributeID, Value = value };
            var item = _explorer.FindItemByKey(node.Key, TreeItemType.Discovered) as IVenueExplorerItem;
            if (item != null && RALRAREXNodeIDHelpers.IsRALRAREXDevice(classID))
                Explorer.RALRAREXInfoItemConverter.AddCustomAttributeToRALRAREXInfoItem(message, item);
            _events.Publish(message);
        }

        private IDetectedNode OnlineNode(ushort address)
        {
            return _discoveryManager.OnlineNodeList.FirstOrDefault(node => node.NodeAddress == address);
        }
    }
}
