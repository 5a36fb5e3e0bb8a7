namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing;
    using System.Xml;
    using EQGraphControl;
    using Foundation.Interfaces;

    /// <summary>Handles a change of a widget's lock; locked is its new state.</summary>
    public delegate void LockChangedEventHandler(bool locked);

    /// <summary>
    /// Base of the control-panel widgets: designer name and type, the property-grid lists of
    /// hidden properties, and the panel file format (attributes of the Control element, a
    /// ControlProperties element of name/value pairs from WriteProperties, and ComplexProperties
    /// blocks tagged by the class that wrote them).
    /// </summary>
    public class TeltaNexControl : GraphControl, IXMLSerializableControl, IControlInfo, IHiddenProperties, IImageInfoItem, IDrawControl, IAlignable<Point>, ISupportInitialize, IControlAttachMode, TELTANEX.VALRIBEX.Components.IDiscreetGroupable
    {
        #region Grouping

        /// <summary>The designer group the control sits in (Guid.Empty at the top level).</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Guid ParentGuid { get; set; }

        public System.Collections.Generic.IEnumerable<TELTANEX.VALRIBEX.Components.IGroupable> GetDiscreteItems()
        {
            return new TELTANEX.VALRIBEX.Components.IGroupable[] { this };
        }

        public System.Collections.Generic.List<TELTANEX.VALRIBEX.Components.IGroupable> Ungroup()
        {
            return new System.Collections.Generic.List<TELTANEX.VALRIBEX.Components.IGroupable>();
        }

        #endregion

        // Property-grid category prefixes; more tabs sort a group higher.
        protected const string generalCat = "\t\t\t";
        protected const string apprCat = "\t\t";
        protected const string meterCat = "\t";
        protected const string parCat = "";

        /// <summary>Set while the panel designer creates a new control from its toolbox.</summary>
        public static bool CreatingControlOnCCPanel;

        private string _toolTipText = "";

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual double Version
        {
            get { return 1.0; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string HappyClassName
        {
            get { return CtrlType; }
        }

        /// <summary>The class name without its namespace.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string CtrlType
        {
            get { return GetType().Name; }
        }

        /// <summary>The help page of the control.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string HelpLink { get; protected set; }

        /// <summary>What a panel's conversion to a custom panel does with the control.</summary>
        [Browsable(false)]
        public ControlConvertCustom ConvertToCustomAction { get; set; }

        /// <summary>The form the control sits on, or null.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Windows.Forms.Form ParentForm
        {
            get { return FindForm(); }
        }

        /// <summary>A locked control cannot be moved or resized in the panel designer.</summary>
        [DefaultValue(false)]
        [DisplayName("Locked")]
        [Category(generalCat + "General")]
        public bool TeltaNexLocked
        {
            get { return _locked; }
            set
            {
                if (_locked == value)
                    return;
                _locked = value;
                LockChangedEventHandler handler = _LockChanged;
                if (handler != null)
                    handler(value);
            }
        }

        private bool _locked;

        /// <summary>Raised when TeltaNexLocked changes, with its new value.</summary>
        public event LockChangedEventHandler _LockChanged;

        [DefaultValue("")]
        [DisplayName("Tool Tip")]
        [Category(generalCat + "General")]
        public virtual string ToolTipText
        {
            get { return _toolTipText; }
            set { _toolTipText = value ?? ""; }
        }

        /// <summary>The kinds of state variable (numeric, text, read-only) the widget can show.</summary>
        protected eControlCompatibility _controlType = eControlCompatibility.None;

        [Browsable(false)]
        public eControlCompatibility ControlType
        {
            get { return _controlType; }
        }

        /// <summary>Whether the control may be docked in its parent.</summary>
        protected virtual bool IsDockable
        {
            get { return true; }
        }

        public virtual Size GetDefaultSize()
        {
            return Size;
        }

        #region Hidden properties

        public virtual ArrayList HiddenProperties
        {
            get
            {
                ArrayList props = FactoryHiddenProperties;
                props.AddRange(DynamicHiddenProperties);
                if (!IsDockable)
                    props.Add("Dock");
                return props;
            }
        }

        /// <summary>The properties no panel designer shows for any control.</summary>
        public virtual ArrayList FactoryHiddenProperties
        {
            get
            {
                return new ArrayList
                {
                    "HiddenProperties", "FactoryHiddenProperties", "DynamicHiddenProperties",
                    "CtrlName", "CtrlType", "Version", "HappyClassName", "Highlight",
                    "ContextMenu", "ContextMenuStrip", "DataBindings", "Modifiers", "Locked",
                    "ImeMode", "UseWaitCursor", "Margin", "Padding", "MaximumSize", "MinimumSize"
                };
            }
        }

        /// <summary>Properties hidden by the control's current state.</summary>
        public virtual ArrayList DynamicHiddenProperties
        {
            get { return new ArrayList(); }
        }

        public bool IsHiddenProperty(string propertyName)
        {
            return HiddenProperties.Contains(propertyName);
        }

        #endregion

        /// <summary>Runs once, when the control is first created on its panel.</summary>
        protected virtual void OnLoad(EventArgs e)
        {
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            OnLoad(EventArgs.Empty);
        }

        /// <summary>Takes over the common appearance of the control this one replaces.</summary>
        public virtual void MorphMe(TeltaNexControl srcCtrl)
        {
            Location = srcCtrl.Location;
            Size = srcCtrl.Size;
            BackColor = srcCtrl.BackColor;
            ForeColor = srcCtrl.ForeColor;
            Font = srcCtrl.Font;
            ToolTipText = srcCtrl.ToolTipText;
            TeltaNexLocked = srcCtrl.TeltaNexLocked;
        }

        /// <summary>Builds the control's context menu; the base control has none.</summary>
        public virtual void SetupContextMenu()
        {
        }

        /// <summary>Marks the library images in use; the base control uses none.</summary>
        public virtual void MarkImages()
        {
        }

        #region Panel file

        public virtual void ToXml(XmlTextWriter w)
        {
            w.WriteAttributeString("Name", CtrlName);
            w.WriteAttributeString("Type", GetType().ToString());
            w.WriteAttributeString("Assembly", GetType().Assembly.FullName);
            w.WriteAttributeString("Size", ToText(Size));
            w.WriteAttributeString("Location", ToText(Location));

            WriteComplexProperties(w);

            Hashtable h = new Hashtable();
            WriteProperties(h);
            w.WriteStartElement("ControlProperties");
            foreach (DictionaryEntry e in h)
                w.WriteElementString((string)e.Key, (string)e.Value);
            w.WriteEndElement();
        }

        public virtual void FromXml(XmlTextReader r)
        {
            Name = r.GetAttribute("Name") ?? Name;
            Size size = (Size)FromText(typeof(Size), r.GetAttribute("Size"), Size);
            Point location = (Point)FromText(typeof(Point), r.GetAttribute("Location"), Location);
            if (r.IsEmptyElement)
            {
                Size = size;
                Location = location;
                return;
            }

            Hashtable h = new Hashtable();
            string lastElement = "";
            while (r.Read())
            {
                if (r.NodeType == XmlNodeType.Element)
                {
                    if (r.Name == "ComplexProperties")
                    {
                        if (!r.IsEmptyElement)
                            ReadComplexProperties(r, r.GetAttribute("Tag"));
                    }
                    else if (r.Name != "ControlProperties")
                    {
                        lastElement = r.Name;
                    }
                }
                else if (r.NodeType == XmlNodeType.Text)
                {
                    if (lastElement.Length > 0 && !h.Contains(lastElement))
                        h.Add(lastElement, r.Value);
                    lastElement = "";
                }
                else if (r.NodeType == XmlNodeType.EndElement && r.Name == "Control")
                {
                    break;
                }
            }
            ReadProperties(h);
            Size = size;
            Location = location;
        }

        /// <summary>
        /// Reads a pasted control: it keeps its saved name when the designer accepts it and no
        /// other component has it, else the name the designer gave it.
        /// </summary>
        public virtual void CopyFromXml(XmlTextReader r)
        {
            string origName = r.GetAttribute("Name");
            bool keepName = false;
            var nameSvc = GetService(typeof(INameCreationService)) as INameCreationService;
            var host = Container as IDesignerHost;
            if (nameSvc != null && host != null && origName != null)
                keepName = nameSvc.IsValidName(origName) && host.Container.Components[origName] == null;
            string givenName = CtrlName;
            FromXml(r);
            CtrlName = keepName ? origName : givenName;
        }

        /// <summary>
        /// Adds the base properties. Hashtable.Add throws on a duplicate key, and the widgets
        /// write their own Version and Font, so the base writes neither.
        /// </summary>
        public virtual void WriteProperties(Hashtable h)
        {
            h.Add("BackColor", ToText(BackColor));
            h.Add("ForeColor", ToText(ForeColor));
            h.Add("ToolTipText", ToolTipText);
            h.Add("TeltaNexLocked", TeltaNexLocked.ToString());
            h.Add("Format", Format);
        }

        public virtual void ReadProperties(Hashtable h)
        {
            BackColor = (Color)FromText(typeof(Color), h["BackColor"], BackColor);
            ForeColor = (Color)FromText(typeof(Color), h["ForeColor"], ForeColor);
            ToolTipText = (string)h["ToolTipText"] ?? ToolTipText;
            TeltaNexLocked = (bool)FromText(typeof(bool), h["TeltaNexLocked"], TeltaNexLocked);
            Format = (string)h["Format"] ?? Format;
        }

        /// <summary>Reads the ComplexProperties block with the given tag; the reader is on its start.</summary>
        public virtual void ReadComplexProperties(XmlTextReader r, string tag)
        {
        }

        public virtual void WriteComplexProperties(XmlTextWriter w)
        {
        }

        private static string ToText(object value)
        {
            return TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
        }

        private static object FromText(Type type, object text, object fallback)
        {
            var s = text as string;
            if (string.IsNullOrEmpty(s))
                return fallback;
            try
            {
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(s);
            }
            catch (Exception)
            {
                return fallback;
            }
        }

        #endregion

        #region Layout

        /// <summary>
        /// Orders this control against another for the designer's align and spacing commands;
        /// with anchor points the designer's primary selection comes first.
        /// </summary>
        public int Compare(IAlignable<Point> other, LayoutAxis axis, LayoutOrder order, bool useAnchorPoints)
        {
            ISelectionService sel = useAnchorPoints ? GetService(typeof(ISelectionService)) as ISelectionService : null;
            if (sel != null)
            {
                return SelectionCompare(sel.PrimarySelection, this, other, axis, order);
            }
            return PointCompare(Location, other.Location, axis, order);
        }

        /// <summary>
        /// The primary selection comes before any other element; the rest are ordered by place.
        /// </summary>
        public static int SelectionCompare(object primarySelection, IAlignable<Point> element, IAlignable<Point> other, LayoutAxis axis, LayoutOrder order)
        {
            if (element == other)
                return 0;
            if (primarySelection != null && primarySelection == element)
                return -1;
            if (primarySelection != null && primarySelection == other)
                return 1;
            return PointCompare(element.Location, other.Location, axis, order);
        }

        /// <summary>
        /// Horizontally by X and then Y, vertically by Y; from the end the order is reversed.
        /// </summary>
        public static int PointCompare(Point a, Point b, LayoutAxis axis, LayoutOrder order)
        {
            int result = axis == LayoutAxis.Horizontal && a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y);
            return order == LayoutOrder.BeginToEnd ? result : -result;
        }

        #endregion
            #region Attach state and alerts

        private static readonly Image s_blankIcon = new Bitmap(12, 12);

        /// <summary>How the control stands to the devices it controls; widgets set it when they assess it.</summary>
        protected ControlAttachMode _controlAttachMode = ControlAttachMode.Unattached;

        /// <summary>The icon drawn on a control whose device is only partly reachable (blank placeholder).</summary>
        protected Image AlertIcon
        {
            get { return s_blankIcon; }
        }

        /// <summary>The icon drawn on a control whose device is missing (blank placeholder).</summary>
        protected Image AlertIconRed
        {
            get { return s_blankIcon; }
        }

        /// <summary>The icon drawn on a control whose parameters hold different values (blank placeholder).</summary>
        protected Image AlertIconMixed
        {
            get { return s_blankIcon; }
        }

        /// <summary>Why the control is not attached, shown as its tool tip; empty when it is.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string AlertString { get; set; }

        /// <summary>Set to leave the alert icons off the control.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool OverrideAlert { get; set; }

        [Browsable(false)]
        public ControlAttachMode ControlAttachMode
        {
            get { return _controlAttachMode; }
        }

        /// <summary>Set between BeginInit and EndInit, while a panel file sets the control's properties.</summary>
        protected bool _inInitialization;

        /// <summary>Set on a control placed on a custom control panel.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool InCustomControlPanel { get; set; }

        /// <summary>Holds back layout while a panel file sets the control's properties.</summary>
        public void BeginInit()
        {
            _inInitialization = true;
            SuspendLayout();
        }

        public void EndInit()
        {
            _inInitialization = false;
            ResumeLayout();
            InvalidateEx();
        }

        /// <summary>Tells the designer that a property changed, so the property grid shows its new value.</summary>
        protected void RefreshPropertyGrid(string propertyName)
        {
            var changes = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (changes == null)
                return;
            PropertyDescriptor property = propertyName == null ? null : TypeDescriptor.GetProperties(this)[propertyName];
            changes.OnComponentChanged(this, property, null, null);
        }

        /// <summary>Tells the designer that the control changed as a whole.</summary>
        protected void RefreshPropertyGrid()
        {
            RefreshPropertyGrid(null);
        }

        #endregion

        #region Mouse state and context menu

        /// <summary>The control's context menu; SetupContextMenu fills it before it opens.</summary>
        protected System.Windows.Forms.ContextMenuStrip _contexMenuStrip = new System.Windows.Forms.ContextMenuStrip();

        /// <summary>The widget kinds this one can be turned into.</summary>
        protected Type[] _SupportedMorphTypes = new Type[0];

        [Browsable(false)]
        public Type[] SupportedMorphTypes
        {
            get { return _SupportedMorphTypes; }
        }

        public bool IsMorphTypeSupported(Type type)
        {
            return Array.IndexOf(_SupportedMorphTypes, type) >= 0;
        }

        /// <summary>Whether the pointer is over the control.</summary>
        [Browsable(false)]
        public bool MouseHovering { get; private set; }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            MouseHovering = true;
            InvalidateEx();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            MouseHovering = false;
            InvalidateEx();
        }

        /// <summary>Whether Ctrl is held, so a left click selects the control instead of working it.</summary>
        protected bool IsControlLeftClicked()
        {
            return (ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control;
        }

        #endregion

        #region Background drawing

        /// <summary>Fills the bitmap with what shows behind the control: its back colour, or its parent's where it is transparent.</summary>
        protected void DrawBackground(Bitmap img, Graphics dc)
        {
            Color back = BackColor.A == 0 && Parent != null ? Parent.BackColor : BackColor;
            using (var brush = new SolidBrush(back))
                dc.FillRectangle(brush, 0, 0, img.Width, img.Height);
        }

        /// <summary>Fills the control with its back colour unless that is transparent.</summary>
        protected void DrawFastBackground(Graphics dc)
        {
            if (BackColor.A == 0)
                return;
            using (var brush = new SolidBrush(BackColor))
                dc.FillRectangle(brush, ClientRectangle);
        }

        /// <summary>Fills the control with its back colour lightened by the share given (0 to 1).</summary>
        protected void DrawFastBackgroundHighlighted(Graphics dc, float amount)
        {
            Color c = BackColor.A == 0 && Parent != null ? Parent.BackColor : BackColor;
            Color light = Color.FromArgb(c.A == 0 ? (int)(255 * amount) : c.A,
                c.R + (int)((255 - c.R) * amount), c.G + (int)((255 - c.G) * amount), c.B + (int)((255 - c.B) * amount));
            using (var brush = new SolidBrush(light))
                dc.FillRectangle(brush, ClientRectangle);
        }

        /// <summary>Draws the composed image again through the highlight colours while the control is highlighted.</summary>
        protected void DrawHighlightImage(Graphics dc, Bitmap img, Rectangle rect)
        {
            if (Highlight)
                dc.DrawImage(img, rect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, highlightAttr);
        }

        #endregion

        #region Localization

        /// <summary>
        /// Whether numbers written in the panel file's English form read otherwise here: the
        /// user's decimal separator is not '.'.
        /// </summary>
        protected bool NeedsLocalization
        {
            get { return System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != "."; }
        }

        /// <summary>A number in English form in the user's form; any other text as it is.</summary>
        protected string FormatInCurrentLocale(string text)
        {
            double value;
            if (text != null && double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                return value.ToString(System.Globalization.CultureInfo.CurrentCulture);
            return text;
        }

        /// <summary>A value with its unit (such as "-6.5 dB") with the number in the user's form.</summary>
        protected string LocalizeUnitString(string text)
        {
            if (text == null)
                return null;
            var match = System.Text.RegularExpressions.Regex.Match(text, @"^(\s*)([-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?)(.*)$", System.Text.RegularExpressions.RegexOptions.Singleline);
            return match.Success ? match.Groups[1].Value + FormatInCurrentLocale(match.Groups[2].Value) + match.Groups[5].Value : text;
        }

        #endregion

        /// <summary>Whether the widget is being designed in the device-panel authoring mode.</summary>
        [Browsable(false)]
        public bool InDevStudioMode
        {
            get { return DesignMode && global::Utilities.TeltaNexApplication.InCodeDom; }
        }

        #region Routed mouse events

        // A container routes the mouse events of a control drawn over this one (a region button
        // lying on top) to it through these.

        internal virtual void OnMouseDownBackdoor(System.Windows.Forms.MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        internal virtual void OnMouseUpBackdoor(System.Windows.Forms.MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        internal virtual void OnMouseMoveBackdoor(System.Windows.Forms.MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        internal virtual void OnMouseClickBackdoor(System.Windows.Forms.MouseEventArgs e)
        {
            OnMouseClick(e);
        }

        internal virtual void OnMouseDoubleClickBackdoor(System.Windows.Forms.MouseEventArgs e)
        {
            OnMouseDoubleClick(e);
        }

        internal virtual void OnMouseEnterBackdoor(EventArgs e)
        {
            OnMouseEnter(e);
        }

        internal virtual void OnMouseLeaveBackdoor(EventArgs e)
        {
            OnMouseLeave(e);
        }

                #endregion

        #region Copy and paste of visual properties

        /// <summary>
        /// The appearance properties of this control that a visual copy takes, each marked selected.
        /// </summary>
        public System.Collections.Generic.List<CopyPropertiesInfo> FindPastyProperties()
        {
            var list = new System.Collections.Generic.List<CopyPropertiesInfo>();
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this))
            {
                if (!pd.IsReadOnly && pd.IsBrowsable && pd.Category.Trim('\t') == "Appearance")
                {
                    list.Add(new CopyPropertiesInfo(pd.Name) { IsSelected = true });
                }
            }
            return list;
        }

        /// <summary>
        /// Sets each selected property that this control shares with source to source's value.
        /// </summary>
        public void PasteProperties(System.Collections.Generic.IEnumerable<CopyPropertiesInfo> properties, TeltaNexControl source)
        {
            if (properties == null || source == null)
            {
                return;
            }
            PropertyDescriptorCollection sourceProps = TypeDescriptor.GetProperties(source);
            PropertyDescriptorCollection targetProps = TypeDescriptor.GetProperties(this);
            foreach (CopyPropertiesInfo info in properties)
            {
                PropertyDescriptor from = sourceProps[info.Name];
                PropertyDescriptor to = targetProps[info.Name];
                if (info.IsSelected && from != null && to != null && !to.IsReadOnly && to.PropertyType == from.PropertyType)
                {
                    to.SetValue(this, from.GetValue(source));
                }
            }
        }

        #endregion

        #region Focus, drag and input helpers

        /// <summary>Whether the control draws a focus rectangle while it has the focus.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SeeFocus { get; set; }

        /// <summary>Set while a drag-and-drop that started on the control is under way; a mouse move ends it.</summary>
        protected bool dragDropActive;

        /// <summary>Whether the control stands on screen now: created, and it and all its parents visible.</summary>
        protected bool IsCurrentlyDisplayed()
        {
            return IsHandleCreated && Visible;
        }

        /// <summary>Whether a typed character starts a number: a digit, a sign or the decimal separator.</summary>
        protected static bool CharIsNumeric(char c)
        {
            return char.IsDigit(c) || c == '-' || c == '+' || c == '.'
                || System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.IndexOf(c) >= 0;
        }

        #endregion
    }
}
