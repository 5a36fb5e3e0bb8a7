namespace Foundation.Interfaces
{
    using System.Xml.Linq;

    /// <summary>
    /// Produces the XML a node reads to get its parameter settings, in the device's own format.
    /// </summary>
    public interface IWriteDeviceFormattedXML
    {
        /// <summary>
        /// Gets the xml for this object that will be used by this node to get its parameter settings.
        /// </summary>
        /// <returns>Appropriate xml for this device</returns>
        XElement GetDeviceFormattedXML();
    }
}
