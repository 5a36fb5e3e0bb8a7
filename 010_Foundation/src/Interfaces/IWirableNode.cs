/*
 * Declares a node that supplies an XML default control panel and a virtual device for each wire
 * surface type.
 */
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface IWirableNode : INode
    {
        XElement GetDefaultControlPanel();
        
        IWirableVirtualDevice GetVirtualDevice(WireSurfaceType type);
    }
}
