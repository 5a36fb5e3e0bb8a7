/*
 * Writes scheduler I/O settings to an XML stream and reads them back from one.
 */
using System.Xml;


namespace Foundation.Interfaces
{
    //digital blu io support
    public interface ISupportSchedulerIO
    {
        void ToXml(XmlTextWriter writer);
        void FromXml(XmlTextReader reader);
    }
}
