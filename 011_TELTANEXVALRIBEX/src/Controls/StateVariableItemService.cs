namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// Makes StateVariableItems for controls, reads and writes them as XML, and fills a control
    /// label's slugs ({Name}: the parameter's name, {Value}: its value as text) from an item.
    /// </summary>
    public class StateVariableItemService : IStateVariableItemService
    {
        public IStateVariableItem MakeStateVariableItem(IDeviceStateVariable sv)
        {
            return new StateVariableItem(sv as StateVariable);
        }

        public IStateVariableItem MakeStateVariableItem(IStateVariableItem svi)
        {
            var item = svi as StateVariableItem;
            if (item != null)
                return new StateVariableItem(item);
            return new StateVariableItem { iAddr = svi.iAddr, svClassID = svi.svClassID, svID = svi.svID, ObjectClassID = svi.ObjectClassID, SV = svi.SV as StateVariable };
        }

        /// <summary>
        /// The text with its slugs filled in; unchanged while the item has no live variable.
        /// </summary>
        public string SlugParse(string placeHolder, IStateVariableItem csvi)
        {
            var sv = csvi == null ? null : csvi.SV;
            if (string.IsNullOrEmpty(placeHolder) || sv == null)
                return placeHolder;
            return placeHolder.Replace("{Name}", sv.Name)
                .Replace("{Value}", sv.GetUnitString(sv.UnitType, sv.UnitStringFormat, true));
        }

        public IStateVariableItem CreateSVIFromXml(XElement xmlBlock)
        {
            return StateVariableItem.FromXml(xmlBlock);
        }

        /// <summary>
        /// Every StateVariableItem element below the block.
        /// </summary>
        public List<IStateVariableItem> CreateSVIsFromXml(XElement xmlBlock)
        {
            return xmlBlock.Descendants("StateVariableItem").Select(CreateSVIFromXml).ToList();
        }

        public XElement SVIsToXml(List<IStateVariableItem> svis)
        {
            var text = new StringWriter();
            using (var w = new XmlTextWriter(text))
            {
                w.WriteStartElement("StateVariableItems");
                svis.ForEach(svi => svi.ToXml(w));
                w.WriteEndElement();
            }
            return XElement.Parse(text.ToString());
        }
    }
}
