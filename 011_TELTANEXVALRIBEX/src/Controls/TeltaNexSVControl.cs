namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;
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
        private StateVariableItem[] _stateVariableItems = new StateVariableItem[0];

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual StateVariableItem[] StateVariableItems
        {
            get { return _stateVariableItems; }
            set { _stateVariableItems = value ?? new StateVariableItem[0]; }
        }

        protected virtual bool HasStateVariables
        {
            get { return _stateVariableItems.Length > 0; }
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
            return _stateVariableItems.FirstOrDefault();
        }

        public virtual StateVariable GetPrimarySV()
        {
            StateVariableItem svi = GetPrimarySVItem();
            return svi == null ? null : svi.SV;
        }

        public virtual List<StateVariableItem> GetSVIList()
        {
            return new List<StateVariableItem>(_stateVariableItems);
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
        /// Points the items at the state variables of obj (same ids, obj's address) and attaches
        /// them.
        /// </summary>
        public virtual void Attach(Object obj)
        {
            Detach();
            foreach (StateVariableItem svi in _stateVariableItems)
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
            foreach (StateVariableItem svi in _stateVariableItems)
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
            foreach (StateVariableItem svi in _stateVariableItems)
            {
                if (svi != null && svi.SV != null)
                    StateVariableValueChanged(svi.SV.Parent, svi.svID);
            }
        }

        public virtual void Detach()
        {
            foreach (StateVariableItem svi in _stateVariableItems)
            {
                if (svi == null)
                    continue;
                svi.UnsubscribeSvChangedEvents(OnItemSvChanged);
                svi.Detach();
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
            foreach (StateVariableItem svi in _stateVariableItems)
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
            foreach (StateVariableItem svi in _stateVariableItems)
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
            foreach (StateVariableItem svi in _stateVariableItems)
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
            foreach (StateVariableItem svi in _stateVariableItems)
            {
                if (svi != null && svi.OBJ != null && svi.OBJ.Node != null && svi.OBJ.Node.Key != null)
                    keys.Add(svi.OBJ.Node.Key);
            }
            return keys;
        }

        public virtual HashSet<IVenueElementKey> GetReaddressableSubconfigKeys()
        {
            var keys = new HashSet<IVenueElementKey>();
            foreach (StateVariableItem svi in _stateVariableItems)
            {
                if (svi != null && svi.OBJ != null && svi.OBJ.Key != null)
                    keys.Add(svi.OBJ.Key);
            }
            return keys;
        }

        public virtual ushort GetClassIDFromAddress(ushort addr)
        {
            StateVariableItem svi = _stateVariableItems.FirstOrDefault(s => s != null && s.NodeAddr == addr);
            return svi == null ? (ushort)0 : svi.nodeClassID;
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
