using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Utilities
{
    /// <summary>
    /// The elements of a venue file's store section: read with the venue, written back with it,
    /// emptied for a new venue.
    /// </summary>
    public class VenueStorage
    {
        private readonly List<XElement> _elements = new List<XElement>();

        public void FromXml(XElement storeElement)
        {
            _elements.Clear();
            _elements.AddRange(storeElement.Elements().Select(e => new XElement(e)));
        }

        public void ToXml(XmlWriter writer)
        {
            foreach (XElement element in _elements)
                element.WriteTo(writer);
        }

        public void Clear()
        {
            _elements.Clear();
        }
    }
}
