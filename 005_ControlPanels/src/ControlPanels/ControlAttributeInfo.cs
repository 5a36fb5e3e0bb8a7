using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml.Linq;
using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// A toolbox entry of the panel designer: the control class it places, the marker attribute
    /// that makes the class a panel widget, and the entry's name and place in the toolbox. The
    /// image is the control class's own toolbox bitmap.
    /// </summary>
    public class ControlAttributeInfo : IControlAttributeInfo
    {
        public Type ControlAttributeType { get; private set; }
        public Type OwningType { get; private set; }
        public string ToolBoxName { get; private set; }
        public int ToolBoxOrder { get; private set; }

        public Image ToolBoxImage
        {
            get
            {
                var bitmap = OwningType == null ? null : TypeDescriptor.GetAttributes(OwningType)[typeof(ToolboxBitmapAttribute)] as ToolboxBitmapAttribute;
                return bitmap == null ? null : bitmap.GetImage(OwningType);
            }
        }

        public XElement ToXml()
        {
            return new XElement("ControlAttribute",
                new XAttribute("OwningType", OwningType == null ? string.Empty : OwningType.FullName),
                new XAttribute("ControlAttributeType", ControlAttributeType == null ? string.Empty : ControlAttributeType.FullName),
                new XAttribute("ToolBoxName", ToolBoxName ?? string.Empty),
                new XAttribute("ToolBoxOrder", ToolBoxOrder.ToString(CultureInfo.InvariantCulture)));
        }

        public void FromXml(XElement r)
        {
            OwningType = FindType((string)r.Attribute("OwningType"));
            ControlAttributeType = FindType((string)r.Attribute("ControlAttributeType"));
            ToolBoxName = (string)r.Attribute("ToolBoxName");
            ToolBoxOrder = int.Parse((string)r.Attribute("ToolBoxOrder") ?? "0", CultureInfo.InvariantCulture);
        }

        private static Type FindType(string name)
        {
            return string.IsNullOrEmpty(name) ? null : typeof(ControlAttributeInfo).Assembly.GetType(name) ?? Type.GetType(name);
        }
    }
}
