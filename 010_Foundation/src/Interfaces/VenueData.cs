using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace Foundation.Interfaces
{
    public interface IVenueData
    {
        string Room { get; }
        ushort ContainerId { get; }
        string ContainerName { get; }
        DeviceContainerType ContainerType { get; }
        Guid ContainerGuid { get; }
        Point ContainerPosition { get; }
        ushort ContainerPositionAttribute { get; }
        ushort GriddedNodePosition { get; }
    }

    /// <summary>
    /// Where a device stands in the venue: its room, its container (rack, array, tray) and its
    /// position in that container. Kept in the device and written with it in the venue file.
    /// </summary>
    public class VenueData : IVenueData
    {
        private const string ElementName = "VenueData";

        public VenueData()
        {
            Room = string.Empty;
            ContainerName = string.Empty;
            ContainerType = DeviceContainerType.Unknown;
        }

        public string Room { get; set; }
        public ushort ContainerId { get; set; }
        public string ContainerName { get; set; }
        public DeviceContainerType ContainerType { get; set; }
        public Guid ContainerGuid { get; set; }
        /// <summary>
        /// Column (X) and row (Y) in the container.
        /// </summary>
        public Point ContainerPosition { get; set; }
        public ushort GriddedNodePosition { get; set; }

        /// <summary>
        /// The position as the device holds it in one attribute: column in the high byte, row in the low.
        /// </summary>
        public ushort ContainerPositionAttribute
        {
            get { return (ushort)(((ContainerPosition.X & 0xFF) << 8) | (ContainerPosition.Y & 0xFF)); }
        }

        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement(ElementName);
            writer.WriteAttributeString("Room", Room ?? string.Empty);
            writer.WriteAttributeString("ContainerId", ContainerId.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("ContainerName", ContainerName ?? string.Empty);
            writer.WriteAttributeString("ContainerType", ContainerType.ToString());
            writer.WriteAttributeString("ContainerGuid", ContainerGuid.ToString());
            writer.WriteAttributeString("ContainerPositionX", ContainerPosition.X.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("ContainerPositionY", ContainerPosition.Y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("GriddedNodePosition", GriddedNodePosition.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the VenueData element the reader stands on and leaves the reader on the element after it.
        /// </summary>
        public void FromXml(XmlReader reader)
        {
            Room = reader.GetAttribute("Room") ?? string.Empty;
            ContainerId = ReadUShort(reader, "ContainerId");
            ContainerName = reader.GetAttribute("ContainerName") ?? string.Empty;
            DeviceContainerType type;
            ContainerType = Enum.TryParse(reader.GetAttribute("ContainerType"), out type) ? type : DeviceContainerType.Unknown;
            Guid guid;
            ContainerGuid = Guid.TryParse(reader.GetAttribute("ContainerGuid"), out guid) ? guid : Guid.Empty;
            ContainerPosition = new Point(ReadUShort(reader, "ContainerPositionX"), ReadUShort(reader, "ContainerPositionY"));
            GriddedNodePosition = ReadUShort(reader, "GriddedNodePosition");
            reader.Skip();
            reader.MoveToContent();
        }

        private static ushort ReadUShort(XmlReader reader, string name)
        {
            ushort value;
            return ushort.TryParse(reader.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : (ushort)0;
        }
    }
}
