namespace TELTANEX.VALRIBEX.Controls
{
    using System.Globalization;
    using System.Xml;
    using System.Xml.Linq;
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using global::Utilities;

    /// <summary>
    /// Names one state variable of a device object (object address and SV id) for a control, and
    /// holds the live variable once attached. Saved as a StateVariableItem element.
    /// </summary>
    public class StateVariableItem : IStateVariableItem
    {
        private IQNetAddress _iAddr = new IQNetAddress();
        private StateVariable _sv;
        private event StateVariableChangeHandler _svChanged;

        public StateVariableItem()
        {
        }

        public StateVariableItem(StateVariable sv)
        {
            SV = sv;
            if (sv != null)
            {
                svID = sv.ID;
                svClassID = sv.ClassID;
                OBJ = sv.Parent;
                if (OBJ != null)
                {
                    _iAddr = new IQNetAddress(OBJ.IQAddress);
                    ObjectClassID = OBJ.ClassID;
                }
            }
        }

        /// <summary>A copy of rhs pointing at the same parameter; its Tag (Adjunct) stays empty.</summary>
        public StateVariableItem(StateVariableItem rhs)
        {
            _iAddr = new IQNetAddress(rhs.iAddr);
            OBJ = rhs.OBJ;
            svID = rhs.svID;
            svClassID = rhs.svClassID;
            ObjectClassID = rhs.ObjectClassID;
            nodeClassID = rhs.nodeClassID;
            nubIdx = rhs.nubIdx;
            SV = rhs.SV;
        }

        public StateVariableItem(IQNetAddress addr, ushort svID, ushort nubIdx)
        {
            _iAddr = new IQNetAddress(addr);
            this.svID = svID;
            this.nubIdx = nubIdx;
        }

        public StateVariableItem(Object obj, ushort svID, ushort nubIdx)
        {
            OBJ = obj;
            if (obj != null)
            {
                _iAddr = new IQNetAddress(obj.IQAddress);
                ObjectClassID = obj.ClassID;
            }
            this.svID = svID;
            this.nubIdx = nubIdx;
        }

        public ushort svClassID { get; set; }

        public ushort svID { get; set; }

        public ushort ObjectClassID { get; set; }

        /// <summary>The parameter's id (the same as svID).</summary>
        public ushort ParamID
        {
            get { return svID; }
        }

        /// <summary>The part the parameter plays on a widget that takes parameters of two kinds.</summary>
        public Foundation.Enumerations.StatevariableParameterType ParameterType { get; set; }

        private ushort _nodeClassID;

        /// <summary>The class of the item's device: as given (or read), else that of its object's device.</summary>
        public ushort nodeClassID
        {
            get { return _nodeClassID != 0 || OBJ == null || OBJ.Node == null ? _nodeClassID : OBJ.Node.ClassID; }
            set { _nodeClassID = value; }
        }

        /// <summary>
        /// Which nub of a graph this item drives; NubID is the same value.
        /// </summary>
        public ushort nubIdx { get; set; }

        public ushort NubID
        {
            get { return nubIdx; }
            set { nubIdx = value; }
        }

        /// <summary>
        /// The last value a control showed for this item; 0 until one arrives.
        /// </summary>
        public float stateCache { get; set; }

        /// <summary>
        /// Free slot for the control that owns the item.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>The owning control's per-item data (a fader's SVAdjunct); the same slot as Tag.</summary>
        public object Adjunct
        {
            get { return Tag; }
            set { Tag = value; }
        }

        /// <summary>The parameter's unit value; 0 while it is not found.</summary>
        public double UnitValue
        {
            get { return SV == null ? 0 : SV.UnitValue; }
        }

        /// <summary>A caption for the item: the parameter's name, or its address while it is not found.</summary>
        public string InfoLabel
        {
            get { return SV != null ? SV.Name : iAddr + " #" + svID; }
        }

        public Object OBJ { get; set; }

        public IQNetAddress iAddr
        {
            get { return _iAddr; }
            set { _iAddr = value ?? new IQNetAddress(); }
        }

        public eControlCompatibility ControlCompatibility
        {
            get { return ComputeControlCompatibility(SV); }
        }

        /// <summary>
        /// Text for string values, numeric for the rest, and read-only as well when the variable
        /// cannot be written; none without a variable.
        /// </summary>
        public static eControlCompatibility ComputeControlCompatibility(StateVariable sv)
        {
            if (sv == null)
            {
                return eControlCompatibility.None;
            }
            eControlCompatibility kind;
            switch (sv.DataType)
            {
                case eSvValueTypes.String:
                case eSvValueTypes.ASCIIZSTRING:
                case eSvValueTypes.Unicode:
                case eSvValueTypes.SVVT_ENCODED_STRING:
                case eSvValueTypes.ATTRIB_TYPE_STRING:
                    kind = eControlCompatibility.Text;
                    break;
                default:
                    kind = eControlCompatibility.Numeric;
                    break;
            }
            return sv.IsWriteable ? kind : kind | eControlCompatibility.ReadOnly;
        }

        public ushort NodeAddr
        {
            get { return _iAddr.node; }
            set { _iAddr = new IQNetAddress(_iAddr) { node = value }; }
        }

        public string ObjectAddrStr
        {
            get { return _iAddr.ToString(); }
            set { _iAddr = new IQNetAddress(value); }
        }

        public StateVariable SV
        {
            get { return _sv; }
            set
            {
                if (_sv == value)
                    return;
                if (_sv != null)
                    _sv.SvChanged -= OnSvChanged;
                _sv = value;
                if (_sv != null && _svChanged != null)
                    _sv.SvChanged += OnSvChanged;
            }
        }

        IDeviceStateVariable IStateVariableItem.SV
        {
            get { return _sv; }
            set { SV = value as StateVariable; }
        }

        public bool isAttached
        {
            get { return _sv != null; }
        }

        /// <summary>
        /// Looks the variable up by the item's address through the link manager: the object,
        /// then the SV id.
        /// </summary>
        public void Attach()
        {
            ControlLinkManager clm = ControlLinkManager.Instance;
            OBJ = clm == null ? null : clm.Object(_iAddr);
            SV = OBJ == null ? null : OBJ.StateVariables[svID];
        }

        public void Attach(IDeviceStateVariable dsv)
        {
            SV = dsv as StateVariable;
        }

        public void Detach()
        {
            SV = null;
        }

        public void SubscribeSvChangedEvents(StateVariableChangeHandler controlSvChangedEventHandler)
        {
            bool first = _svChanged == null;
            _svChanged += controlSvChangedEventHandler;
            if (first && _sv != null)
                _sv.SvChanged += OnSvChanged;
        }

        public void UnsubscribeSvChangedEvents(StateVariableChangeHandler controlSvChangedEventHandler)
        {
            _svChanged -= controlSvChangedEventHandler;
            if (_svChanged == null && _sv != null)
                _sv.SvChanged -= OnSvChanged;
        }

        private void OnSvChanged(object sender, StateVariable sv, eSvChangeType type)
        {
            var handler = _svChanged;
            if (handler != null)
                handler(sender, sv, type);
        }

        public void ToXml(XmlTextWriter w)
        {
            w.WriteStartElement("StateVariableItem");
            w.WriteAttributeString("ObjectAddr", ObjectAddrStr);
            w.WriteAttributeString("svClassID", svClassID.ToString(CultureInfo.InvariantCulture));
            w.WriteAttributeString("svID", svID.ToString(CultureInfo.InvariantCulture));
            w.WriteAttributeString("ObjectClassID", ObjectClassID.ToString(CultureInfo.InvariantCulture));
            w.WriteAttributeString("nodeClassID", nodeClassID.ToString(CultureInfo.InvariantCulture));
            w.WriteAttributeString("NubID", nubIdx.ToString(CultureInfo.InvariantCulture));
            w.WriteAttributeString("ParameterType", ParameterType.ToString());
            w.WriteEndElement();
        }

        /// <summary>
        /// Reads an element written by ToXml and attaches the item; null for a missing element.
        /// </summary>
        public static StateVariableItem FromXml(XElement element)
        {
            if (element == null)
                return null;
            var svi = new StateVariableItem
            {
                ObjectAddrStr = (string)element.Attribute("ObjectAddr"),
                svClassID = (ushort?)(uint?)element.Attribute("svClassID") ?? 0,
                svID = (ushort?)(uint?)element.Attribute("svID") ?? 0,
                ObjectClassID = (ushort?)(uint?)element.Attribute("ObjectClassID") ?? 0,
                nodeClassID = (ushort?)(uint?)element.Attribute("nodeClassID") ?? 0,
                nubIdx = (ushort?)(uint?)element.Attribute("NubID") ?? 0,
            };
            Foundation.Enumerations.StatevariableParameterType parameterType;
            if (System.Enum.TryParse((string)element.Attribute("ParameterType"), out parameterType))
                svi.ParameterType = parameterType;
            svi.Attach();
            return svi;
        }
    }
}
