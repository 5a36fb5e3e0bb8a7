/*
 * Holds one device found on the network: its address, its identifier and its network info are
 * fixed by the constructor, and discovery fills in the rest afterwards as settable properties.
 * Name, state and venue data change in place while the device stays online. Attribute values sit
 * in a list and are looked up by id.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Networking
{
    /// <summary>
    /// A device found on the network, as its discovery and attribute answers describe it.
    /// </summary>
    public class OnlineNode : IDetectedNode
    {
        private readonly List<ATTRIB_DATA> _attributes = new List<ATTRIB_DATA>();

        public OnlineNode(ushort nodeAddress, GUID_BLOCK_TYPE guid, INetInfo netInfo)
        {
            NodeAddress = nodeAddress;
            Guid = guid;
            NetInfo = netInfo;
        }

        public ushort ClassID { get; set; }
        public string ClassName { get; set; }
        public enDeviceState DeviceState { get; set; }
        public GUID_BLOCK_TYPE Guid { get; private set; }
        public byte[] AdminPassword { get; set; }
        public string Name { get; set; }
        public INetInfo NetInfo { get; private set; }
        /// <summary>
        /// Settable because readdressing moves the node in place; lookups by address match on the
        /// current value.
        /// </summary>
        public ushort NodeAddress { get; set; }
        public GUID_BLOCK_TYPE SerialNumber { get; set; }
        public string SoftwareVersion { get; set; }
        public VenueData VenueData { get; set; }
        public IProductInfo ProductInfo { get; set; }
        public IVenueElementKey Key { get; set; }
        public int BoxNumHighDigit { get; set; }
        public int BoxNumLowDigit { get; set; }
        public int ContainerNumHighDigit { get; set; }
        public int ContainerNumLowDigit { get; set; }
        public bool IsAccessControlled { get; set; }

        /// <summary>
        /// The IO card types the device reported; null until it reports any.
        /// </summary>
        public KnownProcessingObjectTypes?[] IOCardData { get; set; }

        public KnownProcessingObjectTypes?[] GetIOCardData()
        {
            // Hands back the same array the property holds, not a copy.
            return IOCardData;
        }

        public IEnumerable<ATTRIB_DATA> Attributes
        {
            get { return _attributes; }
        }

        public ATTRIB_DATA GetAttribute(ushort attrID)
        {
            // When ids repeat, the first match wins; with no match, the type's default comes back.
            return _attributes.FirstOrDefault(a => a.ID == attrID);
        }
    }
}
