/*
 * Writes presets to an XElement and resets from one; fromUndoRedo defaults to false.
 */
using System.Xml.Linq;

namespace Foundation
{
    public interface IPresetVenueXMLReadWrite
    {
        XElement GenerateXML(bool fromUndoRedo = false);
        void ResetFromXElement(XElement presetsXML);
    }
}
