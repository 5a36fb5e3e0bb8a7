namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using System.Xml;
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using global::Utilities;

    /// <summary>
    /// The window of a user-built control panel: the widgets the panel designer placed on it, the
    /// panel's name, kind and presets, how it opens, and the panel file (ToXml/FromXml). The
    /// file is one Panel element: the panel's attributes, its widgets in Controls
    /// (each Control element names the container it lies in, parents before children) and its
    /// presets in PanelPresets.
    /// </summary>
    public class CustomControlPanel : TeltaNexControlForm, ICustomControlPanel, ICustomPanelChanged
    {
        private const string FormParent = "Form";

        /// <summary>The size the panel had in the designer; a reset goes back to it.</summary>
        public Size loadSize;

        private string _panelName = string.Empty;

        public CustomControlPanel()
        {
            FormType = FormTypes.Custom;
            PanelType = CustomPanelTypes.Standard;
            PanelPresets = new PresetCollection();
            StartBehavior = FormWindowState.Normal;
            AutoScroll = true;
        }

        /// <summary>
        /// A panel with the name, id, kind, flags and presets of form, and none of its widgets.
        /// </summary>
        public CustomControlPanel(CustomControlPanel form)
            : this()
        {
            Name = form.Name;
            PanelName = form.PanelName;
            FormId = form.FormId;
            PanelType = form.PanelType;
            PanelPresets = form.PanelPresets;
            IsUneditablePanel = form.IsUneditablePanel;
            IsSoundwebPanel = form.IsSoundwebPanel;
            Size = form.Size;
            loadSize = form.loadSize;
        }

        [DisplayName("Panel Name")]
        [Category("General")]
        public string PanelName
        {
            get { return _panelName; }
            set { _panelName = value ?? string.Empty; }
        }

        /// <summary>
        /// The panel name; setting it also gives the window and the panel (whose Name the panel
        /// model looks panels up by) that name, and marks the panel changed.
        /// </summary>
        [Browsable(false)]
        public string PanelNameWithUpdate
        {
            get { return PanelName; }
            set
            {
                if (PanelName == value && Name == value)
                {
                    return;
                }
                PanelName = value;
                Name = value;
                Text = value;
                PanelChanged = true;
            }
        }

        [Browsable(false)]
        public CustomPanelTypes PanelType { get; set; }

        /// <summary>Set by each designer edit; cleared once the panel is saved or rebuilt.</summary>
        [Browsable(false)]
        public bool PanelChanged { get; set; }

        /// <summary>
        /// A change that reaches the panel from one of its widgets (a device added to a device
        /// frame): the panel and the venue are marked changed.
        /// </summary>
        public void NotifyCustomPanelChanged()
        {
            PanelChanged = true;
            TeltaNexStorage.IsDirty = true;
        }

        [Browsable(false)]
        public bool IsInDesignerMode { get; set; }

        /// <summary>A panel that the designer does not open.</summary>
        [Browsable(false)]
        public bool IsUneditablePanel { get; set; }

        /// <summary>A panel of a device's own; its presets are not counted with the panel presets.</summary>
        [Browsable(false)]
        public bool IsSoundwebPanel { get; set; }

        [Browsable(false)]
        public bool GroupingWizardGenerated { get; set; }

        /// <summary>Set while the designer tears the panel down.</summary>
        [Browsable(false)]
        public bool IsDestroying { get; set; }

        [DefaultValue(false)]
        [Category("Appearance")]
        public bool DrawRecycleButton { get; set; }

        /// <summary>The cursor is hidden while it is over the panel's widgets.</summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool HideCursor { get; set; }

        /// <summary>The Cursor.Hide calls the widgets made that wait for their Cursor.Show.</summary>
        [Browsable(false)]
        public int HideCursorCount { get; set; }

        /// <summary>The window state a floating panel opens in.</summary>
        [Category("Layout")]
        public FormWindowState StartBehavior { get; set; }

        /// <summary>Where a floating panel opens when its StartPosition is Manual.</summary>
        [Category("Layout")]
        public Point StartLocation { get; set; }

        IPresetCollection ICustomControlPanel.PanelPresetCollection
        {
            // The presets are held as a PresetCollection (PanelPresets), which has no
            // IPresetCollection form.
            get { return null; }
        }

        /// <summary>
        /// A new panel for a wired object takes the object's panel id and is a device panel.
        /// </summary>
        public void SetupDefaultParameters(IWirableObject wirableObject)
        {
            if (wirableObject.PanelFormId != null)
            {
                FormId = wirableObject.PanelFormId;
            }
            IsSoundwebPanel = true;
        }

        /// <summary>Takes the help settings of form.</summary>
        public void SetHelp(CustomControlPanel form)
        {
            HelpButton = form.HelpButton;
        }

        /// <summary>Calls cb for every widget at any depth, each container before its children.</summary>
        public void WalkForm(FormWalkerCallback cb, object args)
        {
            Walk(Controls, cb, args);
        }

        private static void Walk(Control.ControlCollection controls, FormWalkerCallback cb, object args)
        {
            foreach (Control c in controls)
            {
                cb(c, args);
                Walk(c.Controls, cb, args);
            }
        }

        /// <summary>Marks the library images the panel's widgets use.</summary>
        public void MarkImages()
        {
            WalkForm((c, a) =>
            {
                TeltaNexControl ctrl = c as TeltaNexControl;
                if (ctrl != null)
                {
                    ctrl.MarkImages();
                }
            }, null);
        }

        public void ToXml(XmlTextWriter w)
        {
            w.WriteStartElement("Panel");
            w.WriteAttributeString("Name", Name);
            w.WriteAttributeString("PanelName", PanelName);
            if (FormId != null)
            {
                w.WriteAttributeString("FormId", FormId.ToString());
            }
            w.WriteAttributeString("PanelType", PanelType.ToString());
            w.WriteAttributeString("Text", Text);
            w.WriteAttributeString("Size", ToText(Size));
            w.WriteAttributeString("BackColor", ToText(BackColor));
            w.WriteAttributeString("ForeColor", ToText(ForeColor));
            w.WriteAttributeString("IsUneditablePanel", ToText(IsUneditablePanel));
            w.WriteAttributeString("IsSoundwebPanel", ToText(IsSoundwebPanel));
            w.WriteAttributeString("HideCursor", ToText(HideCursor));
            w.WriteAttributeString("DrawRecycleButton", ToText(DrawRecycleButton));
            w.WriteAttributeString("IsRecyclePoint", ToText(IsRecyclePoint));
            w.WriteAttributeString("GroupingWizardGenerated", ToText(GroupingWizardGenerated));
            w.WriteAttributeString("StartBehavior", StartBehavior.ToString());
            w.WriteAttributeString("StartLocation", ToText(StartLocation));

            w.WriteStartElement("Controls");
            WalkForm((c, a) =>
            {
                IXMLSerializableControl ctrl = c as IXMLSerializableControl;
                if (ctrl != null)
                {
                    IHProContainer container = c.Parent as IHProContainer;
                    w.WriteStartElement("Control");
                    w.WriteAttributeString("InContainer", container != null ? container.ParentID.ToString() : FormParent);
                    ctrl.ToXml(w);
                    w.WriteEndElement();
                }
            }, null);
            w.WriteEndElement();

            w.WriteStartElement("PanelPresets");
            foreach (PanelPreset preset in PanelPresets)
            {
                w.WriteStartElement("Preset");
                w.WriteAttributeString("Number", preset.Number.ToString(CultureInfo.InvariantCulture));
                w.WriteAttributeString("Name", preset.Name ?? string.Empty);
                foreach (PanelPreset.PresetItem item in preset)
                {
                    w.WriteStartElement("Item");
                    w.WriteAttributeString("Address", item.Address.ToString());
                    w.WriteAttributeString("SvID", item.SvID.ToString(CultureInfo.InvariantCulture));
                    w.WriteAttributeString("Value", item.Value ?? string.Empty);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();

            w.WriteEndElement();
        }

        /// <summary>
        /// Reads a panel that ToXml wrote (the reader on or before its Panel element),
        /// building its widgets. A widget whose class is unknown is left out.
        /// </summary>
        public void FromXml(XmlTextReader r)
        {
            r.MoveToContent();
            Name = r.GetAttribute("Name") ?? string.Empty;
            PanelName = r.GetAttribute("PanelName");
            string formId = r.GetAttribute("FormId");
            if (!string.IsNullOrEmpty(formId))
            {
                FormId = FormId.FromString(formId);
            }
            PanelType = ParseEnum(r.GetAttribute("PanelType"), CustomPanelTypes.Standard);
            Text = r.GetAttribute("Text") ?? string.Empty;
            Size = (Size)FromText(typeof(Size), r.GetAttribute("Size"), Size);
            loadSize = Size;
            BackColor = (Color)FromText(typeof(Color), r.GetAttribute("BackColor"), BackColor);
            ForeColor = (Color)FromText(typeof(Color), r.GetAttribute("ForeColor"), ForeColor);
            IsUneditablePanel = (bool)FromText(typeof(bool), r.GetAttribute("IsUneditablePanel"), false);
            IsSoundwebPanel = (bool)FromText(typeof(bool), r.GetAttribute("IsSoundwebPanel"), false);
            HideCursor = (bool)FromText(typeof(bool), r.GetAttribute("HideCursor"), false);
            DrawRecycleButton = (bool)FromText(typeof(bool), r.GetAttribute("DrawRecycleButton"), false);
            IsRecyclePoint = (bool)FromText(typeof(bool), r.GetAttribute("IsRecyclePoint"), false);
            GroupingWizardGenerated = (bool)FromText(typeof(bool), r.GetAttribute("GroupingWizardGenerated"), false);
            StartBehavior = ParseEnum(r.GetAttribute("StartBehavior"), FormWindowState.Normal);
            StartLocation = (Point)FromText(typeof(Point), r.GetAttribute("StartLocation"), Point.Empty);
            PanelPresets = new PresetCollection();
            if (r.IsEmptyElement)
            {
                return;
            }

            var containers = new Dictionary<string, Control>();
            PanelPreset.PresetItem[] noItems = new PanelPreset.PresetItem[0];
            List<PanelPreset.PresetItem> items = null;
            int presetNumber = 0;
            string presetName = null;
            bool onNextNode = false;
            while ((onNextNode && !r.EOF) || r.Read())
            {
                onNextNode = false;
                if (r.NodeType == XmlNodeType.Element && r.Name == "Control")
                {
                    onNextNode = !ReadControl(r, containers);
                }
                else if (r.NodeType == XmlNodeType.Element && r.Name == "Preset")
                {
                    presetNumber = int.Parse(r.GetAttribute("Number"), CultureInfo.InvariantCulture);
                    presetName = r.GetAttribute("Name");
                    items = new List<PanelPreset.PresetItem>();
                    if (r.IsEmptyElement)
                    {
                        PanelPresets.Add(new PanelPreset(FormId, presetNumber, presetName, PanelName, noItems));
                    }
                }
                else if (r.NodeType == XmlNodeType.Element && r.Name == "Item")
                {
                    items.Add(new PanelPreset.PresetItem(new IQNetAddress(r.GetAttribute("Address")), r.GetAttribute("Value"), ushort.Parse(r.GetAttribute("SvID") ?? "0", CultureInfo.InvariantCulture)));
                }
                else if (r.NodeType == XmlNodeType.EndElement && r.Name == "Preset")
                {
                    PanelPresets.Add(new PanelPreset(FormId, presetNumber, presetName, PanelName, items));
                }
                else if (r.NodeType == XmlNodeType.EndElement && r.Name == "Panel")
                {
                    break;
                }
            }
        }

        /// <summary>
        /// False when the widget was skipped: the reader is then already on the node after it.
        /// </summary>
        private bool ReadControl(XmlTextReader r, Dictionary<string, Control> containers)
        {
            string inContainer = r.GetAttribute("InContainer");
            string typeName = r.GetAttribute("Type");
            Type type = typeName == null ? null : (GetType().Assembly.GetType(typeName) ?? Type.GetType(typeName + ", " + r.GetAttribute("Assembly")));
            if (type == null || !typeof(IXMLSerializableControl).IsAssignableFrom(type) || !typeof(Control).IsAssignableFrom(type))
            {
                r.Skip();
                return false;
            }
            Control ctrl = (Control)Activator.CreateInstance(type);
            ((IXMLSerializableControl)ctrl).FromXml(r);

            Control parent;
            if (inContainer == null || inContainer == FormParent || !containers.TryGetValue(inContainer, out parent))
            {
                parent = this;
            }
            parent.Controls.Add(ctrl);

            IHProContainer container = ctrl as IHProContainer;
            if (container != null)
            {
                containers[container.ParentID.ToString()] = ctrl;
            }
            return true;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (IsFloating && !IsInDesignerMode)
            {
                WindowState = StartBehavior;
                if (StartPosition == FormStartPosition.Manual)
                {
                    Location = StartLocation;
                }
            }
            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // A widget left under the cursor never got its leave: give back its hidden cursor.
            while (HideCursorCount > 0)
            {
                Cursor.Show();
                --HideCursorCount;
            }
            base.OnFormClosed(e);
        }

        private static string ToText(object value)
        {
            return TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
        }

        private static object FromText(Type type, string text, object fallback)
        {
            if (string.IsNullOrEmpty(text))
            {
                return fallback;
            }
            try
            {
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        private static T ParseEnum<T>(string text, T fallback) where T : struct
        {
            T value;
            return Enum.TryParse(text, out value) ? value : fallback;
        }
    }
}
