/*
 * Presents a node found on the network as a discovered-device model. Almost every property reads
 * the wrapped node again on each access, so values follow the node as it changes. Name is the
 * exception: it is copied once at construction and can then be changed on its own. Whether the
 * device is matched is asked of the node aggregator by the device's address.
 */
using System.Net;
using Foundation;
using Foundation.Interfaces;

namespace Explorer.Models
{
    /// <summary>
    /// A device found on the network, read from its discovery record; whether it is matched to a
    /// venue device the node aggregator tells.
    /// </summary>
    public class DiscoveredDeviceModel : IDiscoveredDeviceModel
    {
        protected readonly IDetectedNode _node;
        private readonly INodeAggregator _nodeAggregator;

        public DiscoveredDeviceModel(IDetectedNode node, INodeAggregator nodeAggregator)
        {
            _node = node;
            _nodeAggregator = nodeAggregator;
            // Copied once, so a later rename of the node does not reach this model, and a rename
            // here does not reach the node.
            Name = node.Name;
        }

        public IVenueElementKey Key { get { return _node.Key; } }
        public string Name { get; set; }
        public ushort Address { get { return _node.NodeAddress; } }
        public ushort ClassID { get { return _node.ClassID; } }
        public string ClassName { get { return _node.ClassName; } }
        public string SoftwareVersion { get { return _node.SoftwareVersion; } }
        public VenueData VenueData { get { return _node.VenueData; } }
        public enDeviceState DeviceState { get { return _node.DeviceState; } }
        public IProductInfo ProductInfo { get { return _node.ProductInfo; } }
        public int ContainerNumHighDigit { get { return _node.ContainerNumHighDigit; } }
        public int ContainerNumLowDigit { get { return _node.ContainerNumLowDigit; } }
        public int BoxNumHighDigit { get { return _node.BoxNumHighDigit; } }
        public int BoxNumLowDigit { get { return _node.BoxNumLowDigit; } }

        /// <summary>
        /// The first four bytes of the serial number block, in network order.
        /// </summary>
        public uint SerialNo
        {
            get
            {
                // A node with no serial number block still yields a number, from a fresh array of
                // the block's length, so the indexing below cannot hit null.
                byte[] serial = _node.SerialNumber == null ? new byte[GUID_BLOCK_TYPE.Length] : _node.SerialNumber.Guid;
                // Big-endian: bytes 12 34 56 78 give 0x12345678. A first byte of 0x80 or more
                // makes the shifted int negative, but the cast to uint keeps the bits, so 0x80 00
                // 00 01 gives 0x80000001.
                return (uint)(serial[0] << 24 | serial[1] << 16 | serial[2] << 8 | serial[3]);
            }
        }

        public bool IsLocating
        {
            get
            {
                // Nodes that do not implement INodeOperations are reported as not locating.
                var operations = _node as INodeOperations;
                return operations != null && operations.IsLocateOn;
            }
        }

        /// <summary>
        /// Asked of the aggregator on every read, keyed by the node address.
        /// </summary>
        public bool IsMatched { get { return _nodeAggregator.IsMatched(Address); } }

        /// <summary>
        /// Null when the node's network info is not TCP. The properties below then return null or
        /// false instead of throwing.
        /// </summary>
        private ITCPNetInfo TcpNetInfo { get { return _node.NetInfo as ITCPNetInfo; } }
        public bool HasTCPNetInfo { get { return TcpNetInfo != null; } }
        public byte[] MacAddr { get { return HasTCPNetInfo ? TcpNetInfo.MacAddr : null; } }
        public IPAddress IpAddress { get { return HasTCPNetInfo ? TcpNetInfo.IpAddress : null; } }
        public IPAddress SubnetMask { get { return HasTCPNetInfo ? TcpNetInfo.SubnetMask : null; } }
        public IPAddress Gateway { get { return HasTCPNetInfo ? TcpNetInfo.Gateway : null; } }
        public bool UseDHCP { get { return HasTCPNetInfo && TcpNetInfo.UseDHCP; } }
    }
}
