/*
 * Holds a byte-valued state variable whose value indexes a list of functions; that list fixes Max
 * and the value's unit strings. SetValue stores the value through the base class and then runs
 * functions according to FunctionMode. SetValueWithoutCallingFunctions and ResetFromXml set the
 * value without running any. ChangeID refiles the variable in its parent's collection under a new
 * ID. ToXml writes class, name, mode, flags, owner, ID, behaviour type, value and key, but
 * ResetFromXml reads back only the name and the value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A state variable of the application's own function node. Its byte value selects one of its
    /// functions: setting it runs the function at that index when the value changes (Normal,
    /// Controlling), every function each time it is set (RedundancyEnforced), or none (Calculated,
    /// whose value others work out).
    /// </summary>
    public class FunctionStateVariable : StateVariable, IFunctionStateVariable
    {
        /// <summary>
        /// ProvideNewFunctionList replaces this list with a copy of the caller's list, so later
        /// edits to the caller's list do not reach it.
        /// </summary>
        private List<ISVFunction> _functions = new List<ISVFunction>();
        private readonly IFSVPathLabelBehavior _pathLabelBehavior;

        public FunctionStateVariable(ushort classID, string name, List<ISVFunction> functions, ushort id, FunctionObject parent,
                                     FunctionSVMode functionMode, IFSVPathLabelBehavior pathLabelBehavior, SVFLAGS2 flags,
                                     IVenueElementKey functionOwner, IVenueElementKey key)
            : base(classID, id, parent, key ?? VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.StateVariableKey))
        {
            Name = name;
            FunctionMode = functionMode;
            FunctionOwner = functionOwner;
            Flags2 = flags;
            _pathLabelBehavior = pathLabelBehavior;
            // Min and the default are 0, and Max comes from the function count, so the value range
            // matches the valid function indices.
            DataType = eSvValueTypes.Byte;
            Min = (byte)0;
            DefaultValue = (byte)0;
            ProvideNewFunctionList(functions);
        }

        public FunctionSVMode FunctionMode { get; private set; }

        public IVenueElementKey FunctionOwner { get; set; }

        public ReadOnlyCollection<ISVFunction> Functions
        {
            get { return _functions.AsReadOnly(); }
        }

        /// <summary>
        /// The functions' names are the variable's value strings.
        /// </summary>
        public void ProvideNewFunctionList(List<ISVFunction> functions)
        {
            _functions = new List<ISVFunction>(functions ?? new List<ISVFunction>());
            // Max is the last index, never below 0: three functions give 2, and an empty or null
            // list gives 0.
            Max = (byte)Math.Max(0, _functions.Count - 1);
            // Each label is its function's ToString, at the same index as the value that selects
            // that function.
            UnitStrings = _functions.Select(f => f.ToString()).ToArray();
        }

        public void ProvideNewFunctionNames(List<string> names)
        {
            // Only the labels change here; the functions and Max stay as they are.
            UnitStrings = names.ToArray();
        }

        public void SetValueWithoutCallingFunctions(byte value)
        {
            Value = value;
        }

        public override void SetValue(object sender, object value)
        {
            // The old value is read before the base call, so a change can be detected afterwards.
            object before = Value;
            base.SetValue(sender, value);
            if (FunctionMode == FunctionSVMode.Calculated)
            {
                return;
            }

            if (FunctionMode == FunctionSVMode.RedundancyEnforced)
            {
                // Every function runs in list order on each set, whatever the value. The copy
                // keeps the loop apart from any change to _functions made while they run.
                _functions.ToList().ForEach(f => f.Execute());
            }
            else if (!Equals(before, Value))
            {
                int index = Convert.ToInt32(Value);
                // A value at or above the function count runs nothing. For example, a value of 3
                // with three functions selects none.
                if (index < _functions.Count)
                {
                    _functions[index].Execute();
                }
            }
        }

        /// <summary>
        /// Moves the variable to another ID in its object; false when another variable has it.
        /// </summary>
        public bool ChangeID(ushort newID)
        {
            if (newID == ID)
            {
                return true;
            }

            // With no parent there is no collection to clash with, so only the ID changes.
            if (Parent == null)
            {
                ID = newID;
                return true;
            }

            if (Parent.StateVariables.Contains(newID))
            {
                return false;
            }

            // The parent's collection is looked up by ID, so the variable is removed under its old
            // ID and added back under the new one.
            Parent.StateVariables.Remove(this);
            ID = newID;
            Parent.StateVariables.Add(this);
            return true;
        }

        public IFunctionStateVariableExplorerItem MakeExplorerItem(ITreeViewItem parent, IWindowGovernor governor, IPreferences preferences, IStateMachine stateMachine)
        {
            var item = new FunctionStateVariableExplorerItem(this, parent, governor, preferences, stateMachine);
            if (parent != null)
            {
                // The new item is already placed under the parent here, so callers must not add it
                // again.
                parent.Children.Add(item);
            }

            return item;
        }

        /// <summary>
        /// A new item in the old one's place under the same parent.
        /// </summary>
        public IFunctionStateVariableExplorerItem RemakeExplorerItem(IFunctionStateVariableExplorerItem oldExplorerItem, IWindowGovernor governor, IPreferences preferences, IStateMachine stateMachine)
        {
            // With a null old item, the new item gets no parent and is placed nowhere.
            ITreeViewItem parent = oldExplorerItem == null ? null : oldExplorerItem.Parent;
            var item = new FunctionStateVariableExplorerItem(this, parent, governor, preferences, stateMachine);
            if (parent != null)
            {
                // The new item takes the old item's position. If the old item is not found among
                // the children, the new one is appended at the end.
                int index = parent.Children.IndexOf(oldExplorerItem);
                if (index >= 0)
                {
                    parent.Children[index] = item;
                }
                else
                {
                    parent.Children.Add(item);
                }
            }

            return item;
        }

        /// <summary>
        /// The block FunctionNode reads back; a variable without an owner is saved as owned by no
        /// node (an empty key).
        /// </summary>
        public XElement ToXml()
        {
            var behavior = _pathLabelBehavior as IBehavior;
            // A behaviour type is saved only when the path-label behaviour implements IBehavior;
            // otherwise it is saved as None.
            var behaviorType = behavior != null ? (FSVPathLabelBehaviorType)behavior.BehaviorType : FSVPathLabelBehaviorType.None;
            // An owner key that is an IRalrarexPresetKey is tagged ParameterPresetGroup; any other
            // owner, null included, is tagged Node.
            var ownerType = FunctionOwner is IRalrarexPresetKey ? FSVOwnerType.ParameterPresetGroup : FSVOwnerType.Node;
            return new XElement("FunctionStateVariable",
                                new XAttribute("FunctionSVClassID", ClassID),
                                new XAttribute("FunctionSVName", Name ?? string.Empty),
                                new XAttribute("FunctionSVMode", FunctionMode),
                                new XAttribute("FunctionSVFlags2", Flags2),
                                new XAttribute("FunctionSVOwnerType", ownerType),
                                new XAttribute("FunctionSVOwner", FunctionOwner == null ? string.Empty : FunctionOwner.ToXmlAttributeString()),
                                new XAttribute("FunctionSVID", ID),
                                new XAttribute("FunctionSVBehaviorType", behaviorType),
                                new XAttribute("FunctionSVValue", Convert.ToByte(Value)),
                                new XElement("FunctionSVKey", Key.ToXml()));
        }

        /// <summary>
        /// Takes back the name and value; the functions come again from their owners.
        /// </summary>
        public void ResetFromXml(XElement xmlBlock, ISVFunctionFactory functionFactory)
        {
            var name = xmlBlock.Attribute("FunctionSVName");
            if (name != null)
            {
                Name = name.Value;
            }

            var value = xmlBlock.Attribute("FunctionSVValue");
            if (value != null)
            {
                // The saved byte is restored without running any function, so reading a file
                // triggers none of them.
                SetValueWithoutCallingFunctions(byte.Parse(value.Value));
            }
        }

        public void ToXml(XmlTextWriter w)
        {
            ToXml().WriteTo(w);
        }

        public void FromXml(XmlTextReader r)
        {
            // The reader's next node is read as one element, and no function factory is passed.
            ResetFromXml((XElement)XNode.ReadFrom(r), null);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The functions are cleared after the base Dispose, so the variable no longer refers
            // to them.
            _functions.Clear();
        }
    }
}
