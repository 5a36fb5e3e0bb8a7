/*
 * Writes a tab page and its children as one "TabPage" element and rebuilds them from it, and
 * offers recursive lookups by name or by ParentID that TeltaNexTabControl2 also uses through the
 * static helpers. On reading, each "Control" element yields a new control made from its Type and
 * Assembly attributes. That control takes this page's LiveControl flag, reads its own attributes,
 * gets its stored name unless pasting, is attached if it is a state-variable control, and is then
 * added to the page. FromXml and CopyFromXml differ only in whether the stored ParentID and names
 * are kept.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A page of a TeltaNexTabControl2: holds the controls shown while it is selected. It writes
    /// its own "TabPage" element holding its children, each in a "Control" element.
    /// </summary>
    [ToolboxItem(false)]
    public class TeltaNexTabPage2 : TabPage, IHProContainer, IXMLSerializableControl
    {
        /// <summary>
        /// Each instance starts with a fresh Guid, which a load replaces with the stored one and a
        /// paste keeps.
        /// </summary>
        private Guid _ParentID = Guid.NewGuid();

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool LiveControl { get; set; } = true;

        [Browsable(false)]
        public Guid ParentID
        {
            get { return _ParentID; }
        }

        public void ToXml(XmlTextWriter w)
        {
            w.WriteStartElement("TabPage");
            w.WriteAttributeString("Name", Site != null ? Site.Name : Name);
            w.WriteAttributeString("Text", Text);
            w.WriteAttributeString("ParentID", _ParentID.ToString());
            w.WriteAttributeString("BackColor", Safe.FromColor(BackColor));
            // Children that cannot write XML are left out of the file. Each other child writes its
            // attributes inside a Control element that this loop opens and closes for it.
            foreach (Control ctrl in Controls)
            {
                IXMLSerializableControl xctrl = ctrl as IXMLSerializableControl;
                if (xctrl == null)
                    continue;
                w.WriteStartElement("Control");
                xctrl.ToXml(w);
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        public void FromXml(XmlTextReader r)
        {
            ReadXml(r, false);
        }

        /// <summary>A pasted copy keeps its own ParentID.</summary>
        public void CopyFromXml(XmlTextReader r)
        {
            ReadXml(r, true);
        }

        private void ReadXml(XmlTextReader r, bool copying)
        {
            // A missing attribute keeps the current value.
            Text = r.GetAttribute("Text") ?? Text;
            BackColor = Safe.ToColor(r.GetAttribute("BackColor"), BackColor);
            // A pasted page keeps its new ParentID, so FindChildContainer cannot match it when
            // searching for the original.
            if (!copying)
                _ParentID = Safe.ToGuid(r.GetAttribute("ParentID"), _ParentID);
            // An empty element has no end tag, so reading on would consume the elements that
            // follow it.
            if (r.IsEmptyElement)
                return;
            while (r.Read())
            {
                if (r.NodeType == XmlNodeType.Element && r.Name == "Control")
                {
                    Control ctrl = SerializationControlFactory.CreateControl(r.GetAttribute("Type"), r.GetAttribute("Assembly"));
                    string name = r.GetAttribute("Name");
                    Foundation.Interfaces.ILiveControl lc = ctrl as Foundation.Interfaces.ILiveControl;
                    // The flag is set before the child reads its XML, so a child tab page hands it
                    // on to the controls it creates.
                    if (lc != null)
                        lc.LiveControl = LiveControl;
                    IXMLSerializableControl xctrl = ctrl as IXMLSerializableControl;
                    if (xctrl != null)
                    {
                        if (copying)
                            xctrl.CopyFromXml(r);
                        else
                            xctrl.FromXml(r);
                    }
                    // Stored names are applied only on load; a pasted control keeps whatever name
                    // it already has.
                    if (ctrl is IControlInfo && !copying)
                        ((IControlInfo)ctrl).CtrlName = name;
                    // Attach runs before the control joins the page's Controls.
                    if (ctrl is IHProSVControl)
                        ((IHProSVControl)ctrl).Attach();
                    Controls.Add(ctrl);
                }
                else if (r.NodeType == XmlNodeType.EndElement && r.Name == "TabPage")
                {
                    break;
                }
            }
        }

        public void AttachControls(TELTANEX.VALRIBEX.Storage.Object obj)
        {
            foreach (Control ctrl in Controls)
            {
                // The container test comes first, so a control that is both kinds is only recursed
                // into, not attached itself.
                if (ctrl is IHProContainer)
                    ((IHProContainer)ctrl).AttachControls(obj);
                else if (ctrl is IHProSVControl)
                    ((IHProSVControl)ctrl).Attach(obj);
            }
        }

        public Control FindChildControl(string name)
        {
            return FindChildControl(Controls, name);
        }

        public IHProContainer FindChildContainer(string parentID)
        {
            return FindChildContainer(Controls, parentID);
        }

        internal static Control FindChildControl(Control.ControlCollection controls, string name)
        {
            foreach (Control ctrl in controls)
            {
                // Matches on the site name or on Name, depth first; the first match in collection
                // order wins.
                if ((ctrl.Site != null && ctrl.Site.Name == name) || ctrl.Name == name)
                    return ctrl;
                IHProContainer container = ctrl as IHProContainer;
                Control found = container == null ? null : container.FindChildControl(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal static IHProContainer FindChildContainer(Control.ControlCollection controls, string parentID)
        {
            foreach (Control ctrl in controls)
            {
                IHProContainer container = ctrl as IHProContainer;
                if (container == null)
                    continue;
                // The Guid's string form is compared. A null parentID throws once any container
                // child is reached.
                if (parentID.Equals(container.ParentID.ToString()))
                    return container;
                container = container.FindChildContainer(parentID);
                if (container != null)
                    return container;
            }
            return null;
        }

        public void WalkForm(FormWalkerCallback cb, object args)
        {
            IHProContainerHelper.WalkForm(Controls, cb, args);
        }

        public void CreateBackgroundImage_Reset()
        {
            ResetBackgrounds(Controls);
        }

        /// <summary>
        /// The page has no background image: what lies under a child is the page's colour.
        /// </summary>
        public void PaintTransparentBackground(Control ctrl, Bitmap bm)
        {
            PaintBackColor(this, bm);
        }

        internal static void ResetBackgrounds(Control.ControlCollection controls)
        {
            foreach (Control ctrl in controls)
            {
                IHProContainer container = ctrl as IHProContainer;
                // Only containers are reset; plain controls are skipped.
                if (container != null)
                    container.CreateBackgroundImage_Reset();
            }
        }

        internal static void PaintBackColor(Control container, Bitmap bm)
        {
            using (Graphics gr = Graphics.FromImage(bm))
            {
                // The whole bitmap is filled with the container's colour, and the Graphics is
                // disposed afterwards.
                gr.Clear(container.BackColor);
            }
        }
    }
}
