/*
 * Produces preset XML: scene XML for one node address, plus recalls XML.
 */
using System.Xml.Linq;

namespace Foundation
{
    public interface IPresetDeviceXMLWriter
    {
        XElement GenerateSceneXMLForNode(ushort nodeAddress);
        XElement GenerateRecallsXML();
        XElement GenerateRecallsXMLForContrioWallController();
    }
}
