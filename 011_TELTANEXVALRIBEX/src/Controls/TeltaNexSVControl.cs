namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using global::Utilities;

    /// <summary>
    /// Base of the widgets bound to device state variables: holds the control's state variable
    /// items, attaches them to the live variables, and passes the variables' changes on to the
    /// hooks the widgets override.
    /// </summary>
    public class TeltaNexSVControl : TeltaNexControl, IHProSVControl, IHProAddressBumpable, IHProReaddressable, IObjectChangedControl
    {
        protected List<StateVariableItem> _StateVariableItems = new List<StateVariableItem>();

        /// <summary>Alert text the parts of a composite control collect while it assesses its attach mode.</summary>
        protected static readonly System.Text.StringBuilder s_alertBuilder = new System.Text.StringBuilder();

        /// <summary>Alert text of a widget that nothing is assigned to.</summary>
        protected static string s_unattachedString = "Control not attached";
        private string _valueUnit = "";
        private bool _displayUnits = true;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual StateVariableItem[] StateVariableItems
        {
            get { return _StateVariableItems.ToArray(); }
            set
            {
                _StateVariableItems = new List<StateVariableItem>(value ?? new StateVariableItem[0]);
                // Items given detached (a rule's, let go by its former watcher) are looked up again.
                foreach (StateVariableItem svi in _StateVariableItems.Where(s => s != null && !s.isAttached))
                    svi.Attach();
            }
        }

        /// <summary>The captions of the attached items, one a line; null without items.</summary>
        [Category("Parameters")]
        [DisplayName("Parameters Info")]
        [Description("The parameters the control is attached to.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string StateVariableItemsInfo
        {
            get
            {
                var labels = (StateVariableItems ?? new StateVariableItem[0]).Where(svi => svi != null).Select(svi => svi.InfoLabel).ToArray();
                return labels.Length == 0 ? null : string.Join("\n", labels);
            }
        }

        /// <summary>Draws a halo around the control (the designer marks the controls bound to the parameters picked elsewhere).</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DrawControlHalo { get; set; }

        /// <summary>The halo goes over whatever the widget painted, so it is drawn after every paint.</summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);
            const int WM_PAINT = 0x000F;
            if (m.Msg != WM_PAINT || !DrawControlHalo || !IsHandleCreated)
                return;
            using (System.Drawing.Graphics g = CreateGraphics())
            using (var pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(160, System.Drawing.Color.Gold), 4))
                g.DrawRectangle(pen, 2, 2, Width - 4, Height - 4);
        }

        protected virtual bool HasStateVariables
        {
            get { return _StateVariableItems.Count > 0; }
        }

        /// <summary>
        /// The unit the widget shows its variables in, by name; empty for each variable's own.
        /// </summary>
        [DefaultValue("")]
        [Category("Parameters")]
        [DisplayName("Value Units")]
        [Description("When specified, this determines the unit type for the control.")]
        public virtual string ValueUnit
        {
            get { return _valueUnit; }
            set
            {
                _valueUnit = value ?? "";
                ValueUnitChanged();
            }
        }

        /// <summary>Whether values are shown with their unit's symbol.</summary>
        [DefaultValue(true)]
        [Category("Parameters")]
        [DisplayName("Display Units")]
        [Description("Shows the unit after the value.")]
        public virtual bool DisplayUnits
        {
            get { return _displayUnits; }
            set
            {
                _displayUnits = value;
                InvalidateEx();
            }
        }

        /// <summary>The units sv is shown in: ValueUnit when it names a unit, else the variable's own.</summary>
        public eSvUnits GetSVUnits(StateVariable sv)
        {
            eSvUnits units;
            if (!string.IsNullOrEmpty(_valueUnit) && System.Enum.TryParse(_valueUnit, true, out units))
                return units;
            return sv == null ? eSvUnits.NoUnits : sv.UnitsSet;
        }

        /// <summary>The units the primary variable is shown in.</summary>
        [Browsable(false)]
        public eSvUnits SVUnits
        {
            get { return GetSVUnits(GetPrimarySV()); }
        }

        /// <summary>The primary variable.</summary>
        [Browsable(false)]
        public StateVariable SV
        {
            get { return GetPrimarySV(); }
        }

        [Browsable(false)]
        public bool HasMultipleParameters
        {
            get { return _StateVariableItems.Count > 1; }
        }

        /// <summary>
        /// Whether the widget shows its variable's value: one without a variable shows its own,
        /// one whose variable denies reading shows none.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsReadable
        {
            get
            {
                if (_readable.HasValue)
                    return _readable.Value;
                StateVariable sv = GetPrimarySV();
                return sv == null || sv.IsReadable;
            }
            set { _readable = value; }
        }

        private bool? _readable;
        private bool? _writeable;

        /// <summary>Whether the user may change the value: an attached variable that takes writes and is no sensor reading.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsWriteable
        {
            set { _writeable = value; }
            get
            {
                if (_writeable.HasValue)
                    return _writeable.Value;
                StateVariable sv = GetPrimarySV();
                return sv != null && sv.IsWriteable && !sv.IsSensor;
            }
        }

        private bool? _greyed;

        /// <summary>
        /// Whether the widget is drawn greyed: as set (a meter greys itself when its variable
        /// cannot be read), else when it has a variable the user may not change.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool Greyed
        {
            get { return _greyed ?? (GetPrimarySV() != null && !IsWriteable); }
            set
            {
                _greyed = value;
                InvalidateEx();
            }
        }

        private string _valueEquation = "";

        /// <summary>The value equation of several parameters (such as Max(P)); null while there is none.</summary>
        protected ValueEquationAssem m_ValueAssem;

        /// <summary>
        /// How the values of several parameters make the one the widget shows, as an equation of
        /// P (Avg(P), Max(P), Min(P), MaxAbsValue(P), Sum(P)); empty shows the primary's.
        /// </summary>
        [Category("Parameters")]
        [DisplayName("Value Equation")]
        [DefaultValue("")]
        public string ValueEquation
        {
            get { return _valueEquation; }
            set
            {
                _valueEquation = value ?? "";
                m_ValueAssem = _valueEquation.Length == 0 ? null : ValueEquationCache.Instance.LookupValueEquation(_valueEquation);
                InvalidateEx();
            }
        }

        /// <summary>
        /// The primary variable's value as text in the widget's units and format; setting it
        /// writes the text to every attached variable.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string SVString
        {
            get
            {
                StateVariable sv = GetPrimarySV();
                return sv == null ? "" : sv.GetUnitString(GetSVUnits(sv), Format, DisplayUnits);
            }
            set
            {
                foreach (StateVariableItem svi in _StateVariableItems)
                {
                    StateVariable sv = svi == null ? null : svi.SV;
                    if (sv == null)
                        continue;
                    eSvUnits units = GetSVUnits(sv);
                    if (sv.DataType == eSvValueTypes.String || sv.DataType == eSvValueTypes.Unicode || sv.DataType == eSvValueTypes.ASCIIZSTRING)
                        sv.SetUnitString(units, value);
                    else
                        sv.UnitValue = sv.UnitStringToUnitValueAttributed(value, units);
                }
            }
        }

        /// <summary>The position (0 to 1 of its range) of a unit value of the primary variable; 0 without one.</summary>
        public double SVValToPos(double unitValue)
        {
            StateVariable sv = GetPrimarySV();
            return sv == null ? 0 : sv.UnitValToPos(unitValue);
        }

        /// <summary>The unit value of a text in the widget's units for the primary variable; 0 without one.</summary>
        public double SVStrToVal(string text)
        {
            StateVariable sv = GetPrimarySV();
            return sv == null ? 0 : sv.UnitStringToUnitValueAttributed(text, GetSVUnits(sv));
        }

        /// <summary>A text for the primary variable brought into its range and the widget's format; as given without one.</summary>
        public string SVStringValidate(string text)
        {
            StateVariable sv = GetPrimarySV();
            return sv == null ? text : sv.ValidateUnitString(text, GetSVUnits(sv), Format);
        }

        /// <summary>The primary variable's position in its range (0 to 1); setting it moves every attached variable there.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double SVPosition
        {
            get
            {
                StateVariable sv = GetPrimarySV();
                return sv == null ? 0 : sv.UnitPosition;
            }
            set
            {
                foreach (StateVariableItem svi in _StateVariableItems)
                {
                    if (svi != null && svi.SV != null)
                        svi.SV.UnitPosition = value;
                }
            }
        }

        /// <summary>The primary variable's unit value; setting it writes every attached variable.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double SVValue
        {
            get
            {
                StateVariable sv = GetPrimarySV();
                return sv == null ? 0 : sv.UnitValue;
            }
            set
            {
                foreach (StateVariableItem svi in _StateVariableItems)
                {
                    if (svi != null && svi.SV != null)
                        svi.SV.UnitValue = value;
                }
            }
        }

        /// <summary>A value text read again and written in the widget's current units and format; as given without a variable.</summary>
        protected string SVStringConvert(string text)
        {
            StateVariable sv = GetPrimarySV();
            if (sv == null || string.IsNullOrEmpty(text))
                return text;
            eSvUnits units = GetSVUnits(sv);
            return sv.UnitValueToUnitStringAttributed(sv.UnitStringToUnitValueAttributed(text, units), units, Format, DisplayUnits);
        }

        /// <summary>The primary item's cached value; unused (nothing received yet) or missing gives unusedValue.</summary>
        protected float GetPrimaryStateCache(float unusedValue)
        {
            StateVariableItem svi = GetPrimarySVItem();
            return svi == null || svi.stateCache == StateCacheUnused ? unusedValue : svi.stateCache;
        }

        /// <summary>Set by SetSVValue when the variable refused the value, so the entry popup stays open.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ExceptionThrown { get; set; }

        /// <summary>Draws an image, through the grey colours while the widget is greyed.</summary>
        protected void DrawGreyedImage(System.Drawing.Graphics dc, System.Drawing.Image img, System.Drawing.Rectangle rect)
        {
            if (img == null)
                return;
            if (!Greyed)
            {
                dc.DrawImage(img, rect);
                return;
            }
            using (var attr = new System.Drawing.Imaging.ImageAttributes())
            {
                attr.SetColorMatrix(greyMatrix);
                dc.DrawImage(img, rect, 0, 0, img.Width, img.Height, System.Drawing.GraphicsUnit.Pixel, attr);
            }
        }

        /// <summary>
        /// Draws an image in the widget's state: greyed while greyed, lightened by the share given
        /// (0 to 1) while the pointer is over it, else as it is.
        /// </summary>
        protected void DrawImageUsingDrawState(System.Drawing.Graphics dc, System.Drawing.Image img, System.Drawing.RectangleF rect, float highlightAmount)
        {
            DrawImageUsingDrawState(dc, img, System.Drawing.Rectangle.Round(rect), highlightAmount);
        }

        protected void DrawImageUsingDrawState(System.Drawing.Graphics dc, System.Drawing.Image img, System.Drawing.Rectangle rect, float highlightAmount)
        {
            if (img == null)
                return;
            if (Greyed || !MouseHovering || DesignMode)
            {
                DrawGreyedImage(dc, img, rect);
                return;
            }
            var m = new System.Drawing.Imaging.ColorMatrix();
            m.Matrix40 = highlightAmount;
            m.Matrix41 = highlightAmount;
            m.Matrix42 = highlightAmount;
            using (var attr = new System.Drawing.Imaging.ImageAttributes())
            {
                attr.SetColorMatrix(m);
                dc.DrawImage(img, rect, 0, 0, img.Width, img.Height, System.Drawing.GraphicsUnit.Pixel, attr);
            }
        }

        /// <summary>
        /// The value a state cache holds before the first change arrives.
        /// </summary>
        protected virtual float StateCacheUnused
        {
            get { return 0f; }
        }

        [Browsable(false)]
        public virtual bool MixedState
        {
            get { return false; }
        }

        /// <summary>
        /// Whether sv may be attached: the widget shows every kind the variable is (a read-only
        /// variable only on a widget that shows read-only ones); a variable of no kind fits any.
        /// </summary>
        public virtual bool SVIsCompatable(StateVariable sv)
        {
            eControlCompatibility svComp = StateVariableItem.ComputeControlCompatibility(sv);
            return (svComp & ControlType) == svComp;
        }

        public virtual StateVariableItem GetPrimarySVItem()
        {
            return _StateVariableItems.FirstOrDefault();
        }

        public virtual StateVariable GetPrimarySV()
        {
            StateVariableItem svi = GetPrimarySVItem();
            return svi == null ? null : svi.SV;
        }

        /// <summary>The first item driving a nub (a widget with several roles per item, such as an encoder's rotary and meter).</summary>
        public StateVariableItem GetPrimarySVItem(ushort nubIdx)
        {
            return _StateVariableItems.FirstOrDefault(s => s != null && s.nubIdx == nubIdx);
        }

        public StateVariable GetPrimarySV(ushort nubIdx)
        {
            StateVariableItem svi = GetPrimarySVItem(nubIdx);
            return svi == null ? null : svi.SV;
        }

        /// <summary>Gives the other items of svi's nub (its shadows) svi's value.</summary>
        protected void UpdateShadowSVs(StateVariableItem svi)
        {
            if (svi == null || svi.SV == null)
                return;
            foreach (StateVariableItem other in _StateVariableItems)
            {
                if (other != null && other != svi && other.nubIdx == svi.nubIdx && other.SV != null)
                    other.SV.SetValue(this, svi.SV.Value);
            }
        }

        /// <summary>
        /// Asks what the parameters newly given to the widget (newParamList) are for and updates
        /// its items to match. A widget whose parameters all play one part has nothing to ask and
        /// takes them as they are.
        /// </summary>
        protected virtual System.Windows.Forms.DialogResult ShowParameterAddFormAndUpdateSVItemList(List<StateVariableItem> newParamList = null)
        {
            return System.Windows.Forms.DialogResult.OK;
        }

        public virtual List<StateVariableItem> GetSVIList()
        {
            return new List<StateVariableItem>(_StateVariableItems);
        }

        /// <summary>Attaches the given items in place of the current ones; a complex control builds its channels from them.</summary>
        public virtual void AddStateVariables(List<StateVariableItem> items)
        {
            Attach(items);
        }

        public void Attach(StateVariableItem svi)
        {
            Attach(new List<StateVariableItem> { svi });
        }

        public virtual void Attach(List<StateVariableItem> svs)
        {
            Detach();
            StateVariableItems = svs.ToArray();
            Attach();
        }

        public void Attach(StateVariableItem[] svs)
        {
            Attach(new List<StateVariableItem>(svs ?? new StateVariableItem[0]));
        }

        /// <summary>
        /// Names the control after its parameters when they all have one name; parameters of
        /// different names leave the text as it is.
        /// </summary>
        public void SetControlTextIfPossible(List<StateVariable> stateVariables)
        {
            if (stateVariables.Count > 0 && stateVariables.TrueForAll(sv => sv.Name == stateVariables[0].Name))
                Text = stateVariables[0].Name;
        }

        /// <summary>
        /// Points the items at the state variables of obj (same ids, obj's address) and attaches
        /// them.
        /// </summary>
        public virtual void Attach(Object obj)
        {
            Detach();
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi == null)
                    continue;
                svi.OBJ = obj;
                if (obj != null)
                    svi.iAddr = new IQNetAddress(obj.IQAddress);
            }
            Attach();
        }

        /// <summary>Whether the widget is on a running panel rather than in the designer.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool LiveControl { get; set; }

        /// <summary>
        /// Looks up each item's variable, listens to its changes, then lets the widget show them.
        /// </summary>
        public virtual void Attach()
        {
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi == null)
                    continue;
                if (!svi.isAttached)
                    svi.Attach();
                svi.stateCache = StateCacheUnused;
                svi.SubscribeSvChangedEvents(OnItemSvChanged);
            }
            Attached();
        }

        /// <summary>
        /// Called once the items are attached; shows each attached variable's current value.
        /// </summary>
        public virtual void Attached()
        {
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi != null && svi.SV != null)
                    StateVariableValueChanged(svi.SV.Parent, svi.svID);
            }
        }

        public virtual void Detach()
        {
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi == null)
                    continue;
                svi.UnsubscribeSvChangedEvents(OnItemSvChanged);
                svi.Detach();
            }
        }

        /// <summary>Stops listening to the items' changes, leaving them attached (for a popup sharing its owner's items).</summary>
        protected void DetachBandwidthHandler()
        {
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi != null)
                    svi.UnsubscribeSvChangedEvents(OnItemSvChanged);
            }
        }

        private void OnItemSvChanged(object sender, IDeviceStateVariable sv, eSvChangeType type)
        {
            SvChanged(sender, sv as StateVariable, type);
        }

        /// <summary>
        /// Sorts a variable's change: limits, access and value changes go to their hooks.
        /// </summary>
        public virtual void SvChanged(object sender, StateVariable sv, eSvChangeType type)
        {
            if (sv == null)
                return;
            switch (type)
            {
                case eSvChangeType.ScaleMinChanged:
                case eSvChangeType.ScaleMaxChanged:
                case eSvChangeType.EpMin:
                case eSvChangeType.EpMax:
                case eSvChangeType.SetVarMin:
                case eSvChangeType.SetVarMax:
                    StateVariableMinMaxChanged(type);
                    break;
                case eSvChangeType.Unit:
                    StateVariableMinMaxChanged(type);
                    ValueUnitChanged();
                    break;
                case eSvChangeType.SV_CHANGE_ATT:
                    StateVariableAccessChanged();
                    break;
                default:
                    StateVariableChanged(sender, sv.Parent, sv.ID);
                    break;
            }
        }

        public virtual void StateVariableChanged(object sender, Object obj, ushort svid)
        {
            StateVariableValueChanged(obj, svid);
        }

        public virtual void StateVariableValueChanged(Object obj, ushort svid)
        {
        }

        public virtual void StateVariableMinMaxChanged(eSvChangeType type)
        {
        }

        public virtual void StateVariableAccessChanged()
        {
        }

        /// <summary>
        /// Called when the variable's units change, so a widget can redo its unit texts.
        /// </summary>
        protected virtual void ValueUnitChanged()
        {
        }

        public virtual void ObjectChanged(object sender, Object obj, ulong type)
        {
        }

        public virtual void UpdateStateVariable()
        {
        }

        /// <summary>
        /// Sets the primary variable from text in its units.
        /// </summary>
        public virtual void SetSVValue(string sVal)
        {
            StateVariable sv = GetPrimarySV();
            if (sv == null)
                return;
            double unitValue = sv.UnitStringToUnitValueAttributed(sVal, sv.UnitsSet);
            sv.SetValue(this, sv.UnitValueToValue(unitValue));
        }

        public virtual void AssessControlAttachMode()
        {
        }

        /// <summary>
        /// Moves every item on by bumpAmount devices, objects or parameter ids, and reattaches.
        /// </summary>
        public virtual void BumpAddress(int bumpAmount, BumpType type)
        {
            Detach();
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi == null)
                    continue;
                IQNetAddress a = svi.iAddr;
                if (type == BumpType.Node)
                    svi.iAddr = new IQNetAddress((ushort)(a.node + bumpAmount), a.vd, a.Obj);
                else if (type == BumpType.Object)
                    svi.iAddr = new IQNetAddress(a.node, a.vd, (uint)(a.Obj + bumpAmount));
                else if (type == BumpType.Param)
                    svi.svID = (ushort)(svi.svID + bumpAmount);
            }
            Attach();
        }

        public virtual void Readdress(Dictionary<IQNetAddress, IQNetAddress> addressMap)
        {
            Detach();
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                IQNetAddress to;
                if (svi != null && addressMap.TryGetValue(svi.iAddr, out to))
                    svi.iAddr = new IQNetAddress(to);
            }
            Attach();
        }

        public virtual void Readdress(Dictionary<ushort, ushort> addressMap)
        {
            Detach();
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                ushort to;
                if (svi != null && addressMap.TryGetValue(svi.NodeAddr, out to))
                    svi.iAddr = new IQNetAddress(to, svi.iAddr.vd, svi.iAddr.Obj);
            }
            Attach();
        }

        public virtual bool IsLooseReaddressable()
        {
            return false;
        }

        public virtual HashSet<IVenueElementKey> GetReaddressableDeviceKeys()
        {
            var keys = new HashSet<IVenueElementKey>();
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi != null && svi.OBJ != null && svi.OBJ.Node != null && svi.OBJ.Node.Key != null)
                    keys.Add(svi.OBJ.Node.Key);
            }
            return keys;
        }

        public virtual HashSet<IVenueElementKey> GetReaddressableSubconfigKeys()
        {
            var keys = new HashSet<IVenueElementKey>();
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi != null && svi.OBJ != null && svi.OBJ.Key != null)
                    keys.Add(svi.OBJ.Key);
            }
            return keys;
        }

        public virtual ushort GetClassIDFromAddress(ushort addr)
        {
            StateVariableItem svi = _StateVariableItems.FirstOrDefault(s => s != null && s.NodeAddr == addr);
            return svi == null ? (ushort)0 : svi.nodeClassID;
        }

        /// <summary>
        /// The parameters the widget is bound to, each followed by its Tag data when it has any.
        /// </summary>
        public override void WriteComplexProperties(XmlTextWriter w)
        {
            w.WriteStartElement("ComplexProperties");
            w.WriteAttributeString("Tag", "StateVariableItems");
            foreach (StateVariableItem svi in _StateVariableItems)
            {
                if (svi == null)
                    continue;
                svi.ToXml(w);
                if (svi.Tag != null)
                    SerializeSVITag(svi, w);
            }
            w.WriteEndElement();
            base.WriteComplexProperties(w);
        }

        public override void ReadComplexProperties(XmlTextReader r, string tag)
        {
            if (tag == "StateVariableItems")
            {
                var items = new List<StateVariableItem>();
                foreach (XElement e in XElement.Load(r.ReadSubtree()).Elements())
                {
                    if (e.Name == "StateVariableItem")
                    {
                        items.Add(StateVariableItem.FromXml(e));
                    }
                    else if (items.Count > 0)
                    {
                        var tagReader = new XmlTextReader(new System.IO.StringReader(e.ToString()));
                        tagReader.MoveToContent();
                        DeserializeSVITag(items[items.Count - 1], tagReader, e.Name.LocalName);
                    }
                }
                StateVariableItems = items.ToArray();
            }
            base.ReadComplexProperties(r, tag);
        }

        /// <summary>
        /// Per-item data a widget keeps in an item's Tag; written and read with the item.
        /// </summary>
        public virtual void SerializeSVITag(StateVariableItem item, XmlTextWriter w)
        {
        }

        public virtual void DeserializeSVITag(StateVariableItem item, XmlTextReader r, string tag)
        {
        }

        protected virtual void ResetParamsAdjunct(StateVariableItem svi)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Detach();
            base.Dispose(disposing);
        }
    }
}
