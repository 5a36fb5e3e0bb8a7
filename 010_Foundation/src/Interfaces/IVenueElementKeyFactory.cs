using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface IVenueElementKeyFactory
    {
        IVenueElementKey MakeNewKey(VenueElementKeyType type);
        /// <summary>
        /// Rebuilds a key from the string its ToXmlAttributeString gave.
        /// </summary>
        IVenueElementKey MakeKeyFromString(string keyString, VenueElementKeyType type = VenueElementKeyType.NULL_KEY);
        /// <summary>
        /// Rebuilds a key from the element its ToXml gave.
        /// </summary>
        IVenueElementKey MakeKeyFromXml(XElement xml);
    }
}
