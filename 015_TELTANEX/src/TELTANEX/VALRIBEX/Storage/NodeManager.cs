using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Virtual device 0 of a node: the node manager. It holds the device's identity (serial
    /// number), its four user roles (name, password hash and function permissions A to D), the
    /// venue data last read from the device and its channel table, and sends changed attributes
    /// to the device through the node's messaging.
    /// </summary>
    public class NodeManager : VirtualDevice
    {
        private readonly ChannelTable _channelTable = new ChannelTable();

        public NodeManager(ushort classID, Node node, IVenueElementKey key = null)
            : base(classID, 0, node, key)
        {
            SerialNumber = new byte[16];
        }

        public byte[] SerialNumber { get; set; }

        public string UserNameA { get; set; }
        public string UserNameB { get; set; }
        public string UserNameC { get; set; }
        public string UserNameD { get; set; }

        public byte[] UserPasswordA { get; set; }
        public byte[] UserPasswordB { get; set; }
        public byte[] UserPasswordC { get; set; }
        public byte[] UserPasswordD { get; set; }

        public uint DevFuncPermsA { get; set; }
        public uint DevFuncPermsB { get; set; }
        public uint DevFuncPermsC { get; set; }
        public uint DevFuncPermsD { get; set; }

        /// <summary>
        /// The venue data the device reported when it came online; null until then.
        /// </summary>
        public VenueData OnlineVenueData { get; set; }

        public ChannelTable ChannelTable
        {
            get { return _channelTable; }
        }

        /// <summary>
        /// Renames the node and writes the name to the device.
        /// </summary>
        public void SendSetName(string name)
        {
            Node.Name = name;
            SendSetAttributes(new[] { (ushort)eNmAttributes.Name });
        }

        /// <summary>
        /// Writes the node manager's current values of the given attributes to the device.
        /// Attributes the node manager holds no value for are left out; nothing is sent when
        /// none remain or the node has no messaging.
        /// </summary>
        public void SendSetAttributes(ushort[] attributeIds)
        {
            if (Node == null || Node.Messaging == null)
            {
                return;
            }
            var data = new List<ATTRIB_DATA>();
            foreach (ushort id in attributeIds)
            {
                ATTRIB_DATA attribute = MakeAttribute((eNmAttributes)id);
                if (attribute != null)
                {
                    data.Add(attribute);
                }
            }
            if (data.Count > 0)
            {
                Node.Messaging.SendSetAttributes(data.ToArray(), Node.IQAddress);
            }
        }

        private ATTRIB_DATA MakeAttribute(eNmAttributes id)
        {
            switch (id)
            {
                case eNmAttributes.Name: return new ATTRIB_DATA(id, eSvValueTypes.ASCIIZSTRING, Node.Name ?? string.Empty);
                case eNmAttributes.SerialNumber: return new ATTRIB_DATA(id, eSvValueTypes.BYTE_ARRAY, SerialNumber);
                case eNmAttributes.UserNameA: return new ATTRIB_DATA(id, eSvValueTypes.ASCIIZSTRING, UserNameA ?? string.Empty);
                case eNmAttributes.UserNameB: return new ATTRIB_DATA(id, eSvValueTypes.ASCIIZSTRING, UserNameB ?? string.Empty);
                case eNmAttributes.UserNameC: return new ATTRIB_DATA(id, eSvValueTypes.ASCIIZSTRING, UserNameC ?? string.Empty);
                case eNmAttributes.UserNameD: return new ATTRIB_DATA(id, eSvValueTypes.ASCIIZSTRING, UserNameD ?? string.Empty);
                case eNmAttributes.UserPasswordA: return new ATTRIB_DATA(id, eSvValueTypes.BYTE_ARRAY, UserPasswordA ?? new byte[0]);
                case eNmAttributes.UserPasswordB: return new ATTRIB_DATA(id, eSvValueTypes.BYTE_ARRAY, UserPasswordB ?? new byte[0]);
                case eNmAttributes.UserPasswordC: return new ATTRIB_DATA(id, eSvValueTypes.BYTE_ARRAY, UserPasswordC ?? new byte[0]);
                case eNmAttributes.UserPasswordD: return new ATTRIB_DATA(id, eSvValueTypes.BYTE_ARRAY, UserPasswordD ?? new byte[0]);
                case eNmAttributes.DevFuncPermsA: return new ATTRIB_DATA(id, eSvValueTypes.UInt, DevFuncPermsA);
                case eNmAttributes.DevFuncPermsB: return new ATTRIB_DATA(id, eSvValueTypes.UInt, DevFuncPermsB);
                case eNmAttributes.DevFuncPermsC: return new ATTRIB_DATA(id, eSvValueTypes.UInt, DevFuncPermsC);
                case eNmAttributes.DevFuncPermsD: return new ATTRIB_DATA(id, eSvValueTypes.UInt, DevFuncPermsD);
                default: return null;
            }
        }
    }
}
