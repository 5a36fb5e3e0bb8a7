/*
 * Keeps named sets of window states and round-trips them through one WindowSets XML element. Each
 * set becomes a WindowSet element with one Form element per state, in list order. FromXml reads
 * the elements back in document order, so the visible order is kept. The enums are stored by name
 * and read back with Enum.Parse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces.Panels;

namespace Utilities
{
    /// <summary>
    /// A named set of the windows that were open (a venue file keeps several), in their visible
    /// order.
    /// </summary>
    public class FormStateCollection : List<FormState>
    {
        public FormStateCollection(string name)
        {
            Name = name;
            // The caption starts out equal to the name until it is set on its own.
            Caption = name;
        }

        public string Name { get; set; }

        public string Caption { get; set; }
    }

    /// <summary>
    /// Writes the window sets of a venue file to XML and reads them back.
    /// </summary>
    public static class WindowSets
    {
        public static XElement ToXml(List<FormStateCollection> sets)
        {
            // A null name, caption or form id is written as an empty string, because XAttribute
            // does not accept a null value. An empty form id is later dropped by FromXml, since it
            // does not split into three parts.
            return new XElement("WindowSets",
                sets.Select(set => new XElement("WindowSet",
                    new XAttribute("Name", set.Name ?? string.Empty),
                    new XAttribute("Caption", set.Caption ?? string.Empty),
                    set.Select(state => new XElement("Form",
                        new XAttribute("FormId", state.FormId == null ? string.Empty : state.FormId.ToString()),
                        new XAttribute("FormType", state.FormType),
                        new XAttribute("LoadInDesigner", state.LoadInDesigner),
                        new XAttribute("WindowState", state.WindowState),
                        new XAttribute("X", state.Location.X),
                        new XAttribute("Y", state.Location.Y),
                        new XAttribute("IsFloating", state.IsFloating),
                        new XAttribute("IsRecyclePoint", state.IsRecyclePoint))))));
        }

        /// <summary>
        /// Forms whose id does not read back are left out of their set.
        /// </summary>
        public static List<FormStateCollection> FromXml(XElement element)
        {
            var sets = new List<FormStateCollection>();
            foreach (var setElement in element.Elements("WindowSet"))
            {
                // A string cast of a missing attribute gives null instead of throwing. A missing
                // Caption therefore overwrites the default the constructor copied from the name.
                var set = new FormStateCollection((string)setElement.Attribute("Name"))
                {
                    Caption = (string)setElement.Attribute("Caption")
                };
                foreach (var form in setElement.Elements("Form"))
                {
                    string id = (string)form.Attribute("FormId");
                    // An id such as "1.2", or one with a part out of range, such as a node above
                    // 65535, only skips that form.
                    if (!FormId.IsValid(id))
                        continue;
                    // Unlike a bad id, a missing or unreadable FormType, WindowState, X, Y or bool
                    // attribute throws. That stops the whole read.
                    set.Add(new FormState(FormId.FromString(id), (FormTypes)Enum.Parse(typeof(FormTypes), (string)form.Attribute("FormType")))
                    {
                        LoadInDesigner = (bool)form.Attribute("LoadInDesigner"),
                        WindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), (string)form.Attribute("WindowState")),
                        Location = new Point((int)form.Attribute("X"), (int)form.Attribute("Y")),
                        IsFloating = (bool)form.Attribute("IsFloating"),
                        IsRecyclePoint = (bool)form.Attribute("IsRecyclePoint")
                    });
                }
                // A set is kept even when it ends up with no forms.
                sets.Add(set);
            }
            return sets;
        }
    }
}
