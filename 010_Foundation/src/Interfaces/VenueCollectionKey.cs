using System.Xml.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The key of a venue collection (folder, rack, array); a saved collection writes it as a
    /// VenueCollectionKey element whose Value is the key.
    /// </summary>
    public class VenueCollectionKey : VenueElementKey
    {
        public VenueCollectionKey(string id)
            : base(id, VenueElementKeyType.CollectionKey)
        {
        }

        public VenueCollectionKey(XElement element)
            : this(element.Attribute("Value").Value)
        {
        }
    }
}
