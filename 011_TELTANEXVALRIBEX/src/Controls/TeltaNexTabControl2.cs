using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Utilities;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A tabbed panel: its pages (TeltaNexTabPage2) hold the controls, and only the selected
    /// page's controls show. The panel file holds each page apart, with its place among the
    /// tab control's pages; the tab control itself writes only its own attributes.
    /// </summary>
    [TeltaNexControl]
    [Description("Tab Panel")]
    [ToolboxName("Tab Panel")]
    public class TeltaNexTabControl2 : TabControl, IHProContainer, IXMLSerializableControl
    {
        private Guid _ParentID = Guid.NewGuid();

        public TeltaNexTabControl2()
        {
            Size = new Size(200, 150);
        }

        /// <summary>Set while the designer must not offer the add/remove tab verbs.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FixedVerbs { get; set; }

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
            w.WriteAttributeString("Name", Site != null ? Site.Name : Name);
            w.WriteAttributeString("Type", GetType().ToString());
            w.WriteAttributeString("Assembly", PublicKeyModifier.NullifyPublicToken(GetType().Assembly.FullName));
            w.WriteAttributeString("Size", Safe.FromSize(Size));
            w.WriteAttributeString("Location", Safe.FromPoint(Location));
            w.WriteAttributeString("ParentID", _ParentID.ToString());
            w.WriteAttributeString("TabIndex", TabIndex.ToString());
        }

        public void FromXml(XmlTextReader r)
        {
            ReadAttributes(r);
            _ParentID = Safe.ToGuid(r.GetAttribute("ParentID"), _ParentID);
        }

        /// <summary>A pasted copy keeps its own ParentID, so its pages are not put into the original.</summary>
        public void CopyFromXml(XmlTextReader r)
        {
            ReadAttributes(r);
        }

        private void ReadAttributes(XmlTextReader r)
        {
            Size = Safe.ToSize(r.GetAttribute("Size"), Size);
            Location = Safe.ToPoint(r.GetAttribute("Location"), Location);
            TabIndex = Safe.ToInt(r.GetAttribute("TabIndex"), TabIndex);
        }

        public void AttachControls(TELTANEX.VALRIBEX.Storage.Object obj)
        {
            foreach (Control ctrl in Controls)
            {
                IHProContainer page = ctrl as IHProContainer;
                if (page != null)
                    page.AttachControls(obj);
            }
        }

        public Control FindChildControl(string name)
        {
            return TeltaNexTabPage2.FindChildControl(Controls, name);
        }

        public IHProContainer FindChildContainer(string parentID)
        {
            return TeltaNexTabPage2.FindChildContainer(Controls, parentID);
        }

        public void WalkForm(FormWalkerCallback cb, object args)
        {
            IHProContainerHelper.WalkForm(Controls, cb, args);
        }

        public void CreateBackgroundImage_Reset()
        {
            TeltaNexTabPage2.ResetBackgrounds(Controls);
        }

        public void PaintTransparentBackground(Control ctrl, Bitmap bm)
        {
            TeltaNexTabPage2.PaintBackColor(this, bm);
        }
    }
}
