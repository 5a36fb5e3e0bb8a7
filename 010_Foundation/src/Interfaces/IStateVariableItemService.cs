/*
 * Creates state variable items from a device state variable, another item or XML. It also turns a
 * list of items into one XElement and resolves a placeholder string against an item.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface IStateVariableItemService
    {
        IStateVariableItem MakeStateVariableItem(IDeviceStateVariable sv);
        IStateVariableItem MakeStateVariableItem(IStateVariableItem svi);
        string SlugParse(string placeHolder, IStateVariableItem csvi);
        IStateVariableItem CreateSVIFromXml(XElement xmlBlock);
        List<IStateVariableItem> CreateSVIsFromXml(XElement xmlBlock);
        XElement SVIsToXml(List<IStateVariableItem> svis);
    }
}
