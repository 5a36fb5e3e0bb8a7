/*
 * Makes preset keys from XML or a string, or creates a new key.
 */
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface IRalrarexPresetKeyFactory 
    {
        IRalrarexPresetKey MakeKeyFromXml(XElement xml);
        IRalrarexPresetKey MakeKeyFromString(string stringToParse);
        IRalrarexPresetKey MakeNewKey();
    }
}
