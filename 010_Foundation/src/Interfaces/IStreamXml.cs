/*
 * Writes an object through an XmlTextWriter and reads it through an XmlTextReader.
 */
using System.Xml;

namespace Foundation.Interfaces
{
    public interface IStreamXml
    {
        void ToXml(XmlTextWriter w);
        void FromXml(XmlTextReader r);
    }
}
