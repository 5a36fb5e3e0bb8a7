/*
 * Pairs ToXml and FromXml so that an object can be written to an XElement and read back from one.
 */
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface ILinqXml
    {
        XElement ToXml();
        void FromXml(XElement r);
    }
}
