/*
 * Extension methods that build the XML a state variable contributes to device configuration.
 * SVControlXML describes the variable's type, range, current value and index, and embeds the
 * Handle element from SVHandleXML, which gives the owning object's address parts as lowercase hex.
 */
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage {
  public static class SVParamXMLHelp {
    /// <summary>
    /// The parent must be an ISVObject, or the cast throws.
    /// </summary>
    public static XElement SVHandleXML(this StateVariable param) {
      TelnetLog.Assert(param != null);
      var obj = (ISVObject)param.Parent;
      var handle = new XElement("Handle");
      handle.Add(new XAttribute("O", TransformNodeAddressToRALRAREXHexVal(obj.IQAddress.Obj)));
      handle.Add(new XAttribute("V", TransformNodeAddressToRALRAREXHexVal(obj.IQAddress.vd)));
      handle.Add(new XAttribute("N", TransformNodeAddressToRALRAREXHexVal(obj.IQAddress.node)));
      return handle;
    }

    /// <summary>
    /// Formats with "X" and lowercases the result, so 255 becomes "ff" and 4096 becomes "1000".
    /// </summary>
    private static string TransformNodeAddressToRALRAREXHexVal(uint addr) {
      var ret = addr.ToString("X");
      ret = ret.Replace("0x", string.Empty);
      return ret.ToLower();
    }

    public static XElement SVControlXML(this StateVariable param) {
      TelnetLog.Assert(param != null);
      XElement control = new XElement("Control");
      // Sensors are written with ReadOnly 1 even when they are not flagged read-only.
      control.Add(new XAttribute("ReadOnly", ((param.IsReadOnly || param.IsSensor) ? 1 : 0)));
      control.Add(new XAttribute("DataType", (short)param.DataType));
      control.Add(new XAttribute("ClassID", param.ClassID));
      control.Add(new XAttribute("Max", param.Max));
      control.Add(new XAttribute("Min", param.Min));
      control.Add(new XAttribute("InitialValue", param.Value));
      control.Add(new XAttribute("Index", param.ID));
      control.Add(param.SVHandleXML());
      return control;
    }
  }  
}
