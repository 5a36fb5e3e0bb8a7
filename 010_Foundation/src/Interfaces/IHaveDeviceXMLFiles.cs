/*
 * Produces a device's XML documents as one XElement per section: config, initial values, logic,
 * linking, scene values, recalls and device. A flag marks London Architect format.
 */
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface IHaveDeviceXMLFiles
    {
        XElement CreateConfigXML();
        XElement CreateInitialValuesXML();
        XElement CreateLogicXML();
        XElement CreateLinkingXML();
        XElement CreateSceneValuesXML();
        XElement CreateRecallsXML();
        XElement CreateDeviceXML();

        bool IsLondonArchitectXML { get; }
    }
}
