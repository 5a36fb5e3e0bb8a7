using System.Globalization;
using System.Xml.Linq;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// A device's name and node address, as device pickers list them (for example a preset proxy).
    /// Empty (address 0, no name) stands for "no device".
    /// </summary>
    public class NameAndAddress : INameAndAddress
    {
        public NameAndAddress(ushort address, string name)
        {
            Address = address;
            Name = name;
        }

        public static NameAndAddress Empty
        {
            get { return new NameAndAddress(0, string.Empty); }
        }

        public string Name { get; set; }

        public ushort Address { get; set; }

        /// <summary>
        /// The name followed by the address as the preferences show addresses, e.g. "Amp (10)";
        /// Empty gives an empty text.
        /// </summary>
        public string FormattedName
        {
            get
            {
                return Address == 0
                    ? Name
                    : string.Format("{0} ({1})", Name, HexOrDecimalAddressConverter.ConvertNodeAddress(Address, false));
            }
        }

        public XElement ToXml()
        {
            return new XElement("NameAndAddress",
                                new XAttribute("Name", Name ?? string.Empty),
                                new XAttribute("Address", Address.ToString(CultureInfo.InvariantCulture)));
        }

        public void FromXml(XElement r)
        {
            Name = (string)r.Attribute("Name") ?? string.Empty;
            Address = ushort.Parse((string)r.Attribute("Address") ?? "0", CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return FormattedName;
        }
    }
}
