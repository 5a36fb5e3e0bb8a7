/*
 * Scans the given types and turns each concrete one that carries both a marker and a toolbox name
 * into an entry: the factory makes it empty, a small XML element fills it with the type, marker,
 * name and order, and the repository keeps it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;

namespace ControlPanels.Factories
{
    /// <summary>
    /// Fills the toolbox with the panel widgets: every class marked as a widget, graph or container
    /// that names itself for the toolbox becomes one entry, described by the control attribute factory.
    /// </summary>
    public static class ControlAttributeLoader
    {
        private static readonly Type[] Markers = { typeof(TeltaNexControlAttribute), typeof(TeltaNexGraphAttribute), typeof(TeltaNexContainerAttribute) };

        public static void Load(IControlAttributeFactory factory, IControlAttributeRepository repository, IEnumerable<Type> types)
        {
            foreach (Type type in types)
            {
                // Inherited attributes are not looked at, so a subclass needs its own marker; when
                // a type has several, the first in Markers order wins.
                Type marker = Markers.FirstOrDefault(m => type.IsDefined(m, false));
                var name = (ToolboxNameAttribute)Attribute.GetCustomAttribute(type, typeof(ToolboxNameAttribute), false);
                if (marker == null || name == null || type.IsAbstract)
                    continue;
                var order = (ToolboxOrderAttribute)Attribute.GetCustomAttribute(type, typeof(ToolboxOrderAttribute), false);
                IControlAttributeInfo info = factory.CreateControlAttribute();
                // A type without a toolbox order gets 0; the invariant culture keeps the number's
                // text the same on any locale.
                info.FromXml(new XElement("ControlAttribute",
                    new XAttribute("OwningType", type.FullName),
                    new XAttribute("ControlAttributeType", marker.FullName),
                    new XAttribute("ToolBoxName", name.GetName()),
                    new XAttribute("ToolBoxOrder", (order == null ? 0 : order.Order).ToString(CultureInfo.InvariantCulture))));
                repository.AddControl(info);
            }
            // Called even when no type qualified, for example for an empty sequence.
            repository.ControlAddingComplete();
        }
    }
}
