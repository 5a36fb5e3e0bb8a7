using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public delegate void SvChangeHandler(object Sender, StateVariable sv, eSvChangeType type);

    /// <summary>
    /// One parameter (state variable) of a HiQnet object: its value, limits and flags, and the
    /// notification sent to its listeners when it changes.
    /// </summary>
    public partial class StateVariable : IDeviceStateVariable, IHiQnetThing, INameable, IDisposable
    {
        private object _value;

        public event SvChangeHandler SvChanged;

        public StateVariable(ushort classID, ushort id, Object parent, IVenueElementKey key = null)
        {
            ClassID = classID;
            ID = id;
            Parent = parent;
            Key = key;
            DataType = eSvValueTypes.Int;
            UnitType = eSvUnits.NoUnits;
        }

        public ushort ClassID { get; protected set; }

        public ushort ID { get; protected set; }

        public string Name { get; set; }

        public Object Parent { get; set; }

        /// <summary>
        /// The state variables of the explorer group this one shows in, shared by all of them
        /// (null outside a group).
        /// </summary>
        public List<WeakReference> GroupStateVariablesWeakReferences { get; set; }

        ISVObject IDeviceStateVariable.Parent { get { return Parent; } }

        public IVenueElementKey Key { get; protected set; }

        /// <summary>
        /// The network address of the state variable: its object's address and its ID.
        /// </summary>
        public StateVariableAddress Address
        {
            get { return Parent == null ? null : new StateVariableAddress(Parent.IQAddress, ID); }
        }

        public HiQnetThingType HiQnetThingType
        {
            get { return HiQnetThingType.STATE_VARIABLE; }
        }

        public eSvValueTypes DataType { get; set; }

        public SVFLAGS Flags { get; set; }

        public SVFLAGS2 Flags2 { get; set; }

        public object Min { get; set; }

        public object Max { get; set; }

        public object DefaultValue { get; set; }

        public eSvUnits UnitType { get; set; }

        public eSvUnits UnitsSet
        {
            get { return UnitType; }
        }

        /// <summary>
        /// The unit data (enumeration texts and values) last given to a variable of an object, by
        /// cache key; variables of that key that were given none read it from here. Cleared with
        /// the venue.
        /// </summary>
        private static readonly Dictionary<StateVariableUnitDataCacheKey, StateVariable> _svUnitTable = new Dictionary<StateVariableUnitDataCacheKey, StateVariable>();
        private string[] _unitStrings;
        private double[] _unitValues;

        public static void ClearSVUnitTable()
        {
            lock (_svUnitTable) _svUnitTable.Clear();
        }

        private StateVariable UnitDataSource()
        {
            StateVariable source;
            if (_unitStrings != null || Parent == null)
                return this;
            lock (_svUnitTable) return _svUnitTable.TryGetValue(new StateVariableUnitDataCacheKey(this), out source) ? source : this;
        }

        private void RecordUnitData()
        {
            lock (_svUnitTable) _svUnitTable[new StateVariableUnitDataCacheKey(this)] = this;
        }

        /// <summary>
        /// Texts of an enumerated variable, one per value starting at Min.
        /// </summary>
        public string[] UnitStrings
        {
            get { return UnitDataSource()._unitStrings; }
            set { _unitStrings = value; if (value != null && Parent != null) RecordUnitData(); }
        }

        /// <summary>
        /// Unit values of an enumerated variable, one per entry of UnitStrings.
        /// </summary>
        public double[] UnitValues
        {
            get { return UnitDataSource()._unitValues; }
            set { _unitValues = value; }
        }

        public bool IsSensor
        {
            get { return (Flags & SVFLAGS.Sensor) == SVFLAGS.Sensor; }
        }

        public bool IsReadOnly
        {
            get { return (Flags & SVFLAGS.ReadOnly) == SVFLAGS.ReadOnly; }
        }

        public bool IsDeveloperOnly
        {
            get { return (Flags & SVFLAGS.DeveloperOnly) == SVFLAGS.DeveloperOnly; }
        }

        public bool IsReadable
        {
            get { return (Flags & SVFLAGS.svNoReadAccess) != SVFLAGS.svNoReadAccess; }
        }

        public bool IsWriteable
        {
            get { return !IsReadOnly && !IsSensor; }
        }

        public bool DeveloperIsReadable
        {
            get { return IsReadable; }
        }

        public bool DeveloperIsWritable
        {
            get { return IsWriteable; }
        }

        /// <summary>
        /// Access control may take rights away but never grants what the flags deny.
        /// </summary>
        public bool AccessControlIsReadable
        {
            get { return IsReadable && !AccessDenied; }
        }

        public bool AccessControlIsWriteable
        {
            get { return IsWriteable && !AccessDenied; }
        }

        /// <summary>
        /// Set while the signed-in role may not touch this variable.
        /// </summary>
        public bool AccessDenied { get; set; }

        /// <summary>
        /// Setting stores the value as given and notifies nobody; the caller fires the change
        /// notification (SetValue does both).
        /// </summary>
        public object Value
        {
            get { return _value ?? DefaultValue; }
            set { _value = value; }
        }

        /// <summary>
        /// Icon index of the variable in the explorer strip; the explorer's default icon unless
        /// the device kind gives another.
        /// </summary>
        public int ExplorerIcon { get; set; } = DEFAULT_EXPLORER_ICON;

        private const int DEFAULT_EXPLORER_ICON = 28;

        /// <summary>
        /// Stores the value in the variable's own data type; listeners hear of it only when it
        /// changed, with the sender passed on so a listener can skip its own changes.
        /// </summary>
        public virtual void SetValue(object sender, object value)
        {
            object converted = ConvertToDataType(value);
            if (Equals(converted, Value))
            {
                return;
            }
            _value = converted;
            FireChangeNotification(sender, eSvChangeType.Value);
        }

        public double UnitValue
        {
            get { return ValueToUnitValue(Value); }
            set { SetValue(this, UnitValueToValue(value)); }
        }

        public string ParameterValue
        {
            get { return UnitValueToUnitString(UnitValue); }
        }

        public string ParameterMin
        {
            get { return UnitValueToUnitString(ValueToUnitValue(Min)); }
        }

        public string ParameterMax
        {
            get { return UnitValueToUnitString(ValueToUnitValue(Max)); }
        }

        public string ParameterDefaultValue
        {
            get { return UnitValueToUnitString(ValueToUnitValue(DefaultValue)); }
        }

        public void FireChangeNotification(object sender, eSvChangeType type)
        {
            var handler = SvChanged;
            if (handler != null)
            {
                handler(sender, this, type);
            }
        }

        /// <summary>
        /// A change made inside the application (not reported by the device) reaches the same
        /// listeners.
        /// </summary>
        public void FireAppNotification(object sender, eSvChangeType type)
        {
            FireChangeNotification(sender, type);
        }

        public double ValueToUnitValue(object value)
        {
            if (value == null || value is string || value is byte[])
            {
                return 0.0;
            }
            if (value is bool)
            {
                return (bool)value ? 1.0 : 0.0;
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public object UnitValueToValue(double unitValue)
        {
            return ConvertToDataType(unitValue);
        }

        /// <summary>
        /// Position 0..1 of a unit value between the unit minimum and maximum.
        /// </summary>
        public double UnitValToPos(double unitValue)
        {
            double min = ValueToUnitValue(Min);
            double max = ValueToUnitValue(Max);
            if (max == min)
            {
                return 0.0;
            }
            return Math.Max(0.0, Math.Min(1.0, (unitValue - min) / (max - min)));
        }

        public double UnitPosToUnitVal(double position)
        {
            double min = ValueToUnitValue(Min);
            double max = ValueToUnitValue(Max);
            return min + (max - min) * Math.Max(0.0, Math.Min(1.0, position));
        }

        public double UnitPosition
        {
            get { return UnitValToPos(UnitValue); }
            set { UnitValue = UnitPosToUnitVal(value); }
        }

        /// <summary>
        /// The value at a position, in the variable's own data type.
        /// </summary>
        public object UnitPosToVal(double position)
        {
            return UnitValueToValue(UnitPosToUnitVal(position));
        }

        public double UnitStringToPosition(string text, eSvUnits units)
        {
            return UnitValToPos(UnitStringToUnitValueAttributed(text, units));
        }

        /// <summary>
        /// The unit value the given number of steps away from the current one, kept within Min
        /// and Max: an enumerated variable steps from entry to entry, any other by whole units.
        /// </summary>
        public double UnitBumpToUnitValue(double amount)
        {
            double unitValue = UnitValue + amount;
            if (UnitValues != null && UnitValues.Length > 0)
            {
                int index = Math.Max(0, Math.Min(UnitValues.Length - 1, IndexOfUnitValue(UnitValue) + (int)Math.Round(amount)));
                unitValue = UnitValues[index];
            }
            return UnitPosToUnitVal(UnitValToPos(unitValue));
        }

        public double DeprecatedUnitStringToValue(string text)
        {
            return DeprecatedUnitStringToValueAttributed(text, UnitType);
        }

        /// <summary>
        /// An enumerated variable shows the text of its value, any other the number.
        /// </summary>
        public string UnitValueToUnitString(double unitValue)
        {
            if (UnitStrings != null && UnitStrings.Length > 0)
            {
                int index = IndexOfUnitValue(unitValue);
                if (index >= 0 && index < UnitStrings.Length)
                {
                    return UnitStrings[index];
                }
            }
            return unitValue.ToString(CultureInfo.CurrentCulture);
        }

        public string GetUnitString(eSvUnits units, string format, bool displayUnits)
        {
            if (DataType == eSvValueTypes.String || DataType == eSvValueTypes.Unicode || DataType == eSvValueTypes.ASCIIZSTRING)
            {
                return Value as string ?? string.Empty;
            }
            return UnitValueToUnitStringAttributed(UnitValue, units, format, displayUnits);
        }

        /// <summary>
        /// Format for numbers shown for this variable; null gives the plain form.
        /// </summary>
        public string UnitStringFormat { get; set; }

        /// <summary>
        /// The text of a unit value: the entry of an enumerated variable, else the number in the
        /// format given, with the unit's symbol when asked.
        /// </summary>
        public string UnitValueToUnitStringAttributed(double unitValue, eSvUnits units, string format, bool displayUnits)
        {
            if (UnitStrings != null && UnitStrings.Length > 0)
            {
                return UnitValueToUnitString(unitValue);
            }
            string text = string.IsNullOrEmpty(format) ? unitValue.ToString(CultureInfo.CurrentCulture) : unitValue.ToString(format, CultureInfo.CurrentCulture);
            string symbol = UnitSymbol(units);
            return displayUnits && symbol.Length > 0 ? text + " " + symbol : text;
        }

        public string ValueToUnitStringAttributed(object value, eSvUnits units, string format, bool displayUnits)
        {
            return UnitValueToUnitStringAttributed(ValueToUnitValue(value), units, format, displayUnits);
        }

        public string UnitPosToString(double position, eSvUnits units, string format, bool displayUnits)
        {
            return UnitValueToUnitStringAttributed(UnitPosToUnitVal(position), units, format, displayUnits);
        }

        /// <summary>
        /// The unit value of a text: an entry of an enumerated variable, else a number, with or
        /// without the unit's symbol. Text that is neither gives the current unit value.
        /// </summary>
        public double UnitStringToUnitValueAttributed(string text, eSvUnits units)
        {
            text = (text ?? string.Empty).Trim();
            if (UnitStrings != null)
            {
                int index = Array.IndexOf(UnitStrings, text);
                if (index >= 0)
                {
                    return UnitValues != null && index < UnitValues.Length ? UnitValues[index] : ValueToUnitValue(Min) + index;
                }
            }
            string symbol = UnitSymbol(units);
            if (symbol.Length > 0 && text.EndsWith(symbol, StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(0, text.Length - symbol.Length).Trim();
            }
            double unitValue;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out unitValue) ? unitValue : UnitValue;
        }

        /// <summary>
        /// The value a text stands for, in the variable's own data type, as a number.
        /// </summary>
        public double DeprecatedUnitStringToValueAttributed(string text, eSvUnits units)
        {
            return ValueToUnitValue(UnitValueToValue(UnitStringToUnitValueAttributed(text, units)));
        }

        /// <summary>
        /// The text kept within Min and Max and written again in the given format.
        /// </summary>
        public string ValidateUnitString(string text, eSvUnits units, string format)
        {
            double unitValue = UnitStringToUnitValueAttributed(text, units);
            if (Min != null && Max != null)
            {
                unitValue = Math.Max(ValueToUnitValue(Min), Math.Min(ValueToUnitValue(Max), unitValue));
            }
            return UnitValueToUnitStringAttributed(unitValue, units, format, true);
        }

        public string ConvertUnitStringTo(string text, eSvUnits units, string format)
        {
            return UnitValueToUnitStringAttributed(UnitStringToUnitValueAttributed(text, units), units, format, true);
        }

        private static string UnitSymbol(eSvUnits units)
        {
            switch (units)
            {
                case eSvUnits.Hertz:
                case eSvUnits.Frequency_Hz:
                    return "Hz";
                case eSvUnits.Gain:
                case eSvUnits.Gain_dB:
                    return "dB";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Sets the value from its text: an entry of the enumeration texts, else a number.
        /// </summary>
        public void SetUnitString(eSvUnits units, string text)
        {
            if (DataType == eSvValueTypes.String || DataType == eSvValueTypes.Unicode || DataType == eSvValueTypes.ASCIIZSTRING)
            {
                SetValue(this, text);
                return;
            }
            if (UnitStrings != null)
            {
                int index = Array.IndexOf(UnitStrings, text);
                if (index >= 0)
                {
                    UnitValue = UnitValues != null && index < UnitValues.Length ? UnitValues[index] : ValueToUnitValue(Min) + index;
                    return;
                }
            }
            double unitValue;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out unitValue))
            {
                UnitValue = unitValue;
            }
        }

        /// <summary>
        /// The entries of an enumerated variable; empty for any other.
        /// </summary>
        public StringData[] GetList()
        {
            if (UnitStrings == null)
            {
                return new StringData[0];
            }
            return UnitStrings.Select(s => new StringData(s, s)).ToArray();
        }

        public virtual void Dispose()
        {
            FireChangeNotification(this, eSvChangeType.Destroyed);
            Unregister();
            SvChanged = null;
        }

        /// <summary>
        /// A keyed variable held by an object stands in the registry of state variables, where the
        /// jobs (links, presets, panels) find it by key.
        /// </summary>
        internal void Register()
        {
            var registry = HiQnetStateVariableCollectionManager.Instance;
            if (registry != null && Key != null && registry.FindStateVariableByKey(Key) == null)
            {
                registry.AddStateVariable(this);
            }
        }

        internal void Unregister()
        {
            var registry = HiQnetStateVariableCollectionManager.Instance;
            if (registry != null && Key != null && registry.FindStateVariableByKey(Key) == this)
            {
                registry.RemoveStateVariable(this);
            }
        }

        public override string ToString()
        {
            return Name ?? ID.ToString(CultureInfo.InvariantCulture);
        }

        private int IndexOfUnitValue(double unitValue)
        {
            if (UnitValues != null)
            {
                return Array.IndexOf(UnitValues, unitValue);
            }
            return (int)Math.Round(unitValue - ValueToUnitValue(Min));
        }

        private object ConvertToDataType(object value)
        {
            return SVTypeConverter.Cast(DataType, value);
        }
    }

    /// <summary>
    /// Converts a value (a number, or text as saved) to the type a state variable holds.
    /// </summary>
    public static class SVTypeConverter
    {
        public static object Cast(eSvValueTypes dataType, object value)
        {
            if (value == null)
            {
                return null;
            }
            switch (dataType)
            {
                case eSvValueTypes.Byte:
                    return Convert.ToByte(value, CultureInfo.InvariantCulture);
                case eSvValueTypes.Bool:
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case eSvValueTypes.UShort:
                case eSvValueTypes.WORD:
                    return Convert.ToUInt16(value, CultureInfo.InvariantCulture);
                case eSvValueTypes.UInt:
                    return Convert.ToUInt32(value, CultureInfo.InvariantCulture);
                case eSvValueTypes.Int:
                case eSvValueTypes.Integer:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case eSvValueTypes.String:
                case eSvValueTypes.Unicode:
                case eSvValueTypes.ASCIIZSTRING:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }
    }

    public delegate void StateVariableEventHandler(StateVariable sv);

    /// <summary>
    /// The state variables of one object, found by their id.
    /// </summary>
    public class StateVariableCollection : IEnumerable<StateVariable>
    {
        private readonly Dictionary<ushort, StateVariable> _byId = new Dictionary<ushort, StateVariable>();

        public event StateVariableEventHandler SVAdded;
        public event StateVariableEventHandler SVRemoved;

        public int Count
        {
            get { return _byId.Count; }
        }

        /// <summary>
        /// Null where the object has no variable of that id.
        /// </summary>
        public StateVariable this[ushort id]
        {
            get
            {
                StateVariable sv;
                return _byId.TryGetValue(id, out sv) ? sv : null;
            }
        }

        public IEnumerable<StateVariable> Collection
        {
            get { return _byId.Values; }
        }

        public IEnumerable<StateVariable> IDOrderedCollection
        {
            get { return _byId.Values.OrderBy(sv => sv.ID); }
        }

        public bool Contains(ushort id)
        {
            return _byId.ContainsKey(id);
        }

        /// <summary>
        /// A variable with an id already held replaces the one before it.
        /// </summary>
        public void Add(StateVariable sv)
        {
            StateVariable old;
            if (_byId.TryGetValue(sv.ID, out old) && !ReferenceEquals(old, sv))
            {
                Remove(old);
            }
            _byId[sv.ID] = sv;
            sv.Register();
            if (SVAdded != null)
            {
                SVAdded(sv);
            }
        }

        public bool Remove(StateVariable sv)
        {
            StateVariable held;
            if (sv == null || !_byId.TryGetValue(sv.ID, out held) || !ReferenceEquals(held, sv))
            {
                return false;
            }
            _byId.Remove(sv.ID);
            sv.Unregister();
            if (SVRemoved != null)
            {
                SVRemoved(sv);
            }
            return true;
        }

        public IEnumerator<StateVariable> GetEnumerator()
        {
            return IDOrderedCollection.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
