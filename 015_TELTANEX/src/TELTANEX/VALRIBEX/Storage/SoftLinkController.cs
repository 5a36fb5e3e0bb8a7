using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using Foundation.Enumerations;
using System.Xml.Linq;

namespace TELTANEX.VALRIBEX.Storage
{
    public sealed class SoftLinkController : StateVariableLinkControllerBase, ISoftLinkController
    {
        const double LINK_OFF  = 0.0;
        const double LINK_ON   = 1.0;

        /// <summary>
        /// Each attached state variable with the integer value it had at the last sync; changes are
        /// measured against this stored value.
        /// </summary>
        List<Tuple<StateVariable, int>> _svValueList;

        public SoftLinkController(IHiQnetLinkObject linkModel, 
                                  IHiQnetLinkServicePackage hqLinkServicePackage,
                                  IStateMachine stateMachine,
                                  IDiscoveryManager discoveryManager) :
                                  base(linkModel, hqLinkServicePackage, stateMachine, discoveryManager)
        {
            _svValueList = new List<Tuple<StateVariable, int>>();
        }

        public override IEnumerable<IHiQnetThing> GetHQThings()
        {
            return _svValueList.Select<Tuple<StateVariable, int>, StateVariable>(i => i.Item1).ToList<StateVariable>();
        }

        public override void DetachHQThings(IEnumerable<IHiQnetThing> hqThings)
        {
            IEnumerable<IVenueElementKey> svKeys = hqThings.Select(x => x.Key);

            _svValueList.RemoveAll(x => svKeys.Contains(x.Item1.Key));

            base.DetachHQThings(hqThings);
        }

        //the RALRAREX Link type is integer delta
        public override ushort RALRAREXLinkType
        {
            get { return 0x0004; }
        }

        /// <summary>
        /// The only thing that is passed in here is StateVariables
        /// </summary>
        /// <param name="hqThings"></param>
        public override void AttachHQThings(IEnumerable<IHiQnetThing> hqThings)
        {
            IEnumerable<StateVariable> svs = hqThings.OfType<StateVariable>();
            foreach (StateVariable sv in svs)
            {
                // The starting value is stored at attach time and is the base for the first delta.
                _svValueList.Add(TupMaker.Make(sv, sv.Value.ToInt()));
            }

            base.AttachHQThings(hqThings);
        }

        /// <summary>
        /// An attached SV informs us that its state changed
        /// We check to see if we should inform other SVs to change there states
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="sv"></param>
        /// <param name="type"></param>
        protected override void OnAttachedSVChanged(object Sender, StateVariable sv, eSvChangeType type)
        {
            
            // Make sure we don't loop for ever
            if (type == eSvChangeType.Object || Sender == this || LinkingSuspended() || ShouldIngoreLink() ||
                OnOffStateVariable.UnitValue == 0 || IsStateVariableSuspended(sv))
                return;

            // Which SV did the state change
            Tuple<StateVariable, int> itemThatChanged = _svValueList.First(t => t.Item1 == sv);

            // If any of the other things in the link have moved out of line, readjust them to make all values the same.
            // We can compute the new values by getting the difference in the thing that changed and applying the inverse to the other things
            int delta = (sv.Value.ToInt()) - (itemThatChanged.Item2.ToInt());

            // We only need to update the other values if the link has become unsynced, 
            // however, the link might be synced, but at the "end" of the range.
            // Ex. sv1 = 9, sv2 = 9 and something changes sv2 to 10.  They are both at the end of the range so there is no problem.
            int newState = sv.Value.ToInt();
            int min = sv.Min.ToInt();
            int max = sv.Max.ToInt();

            // A change is skipped only when both the old and new values are at the same end of the
            // range. Example with range 0 to 10: stored 10, new 10 gives no update; stored 9, new
            // 10 moves the others by 1.
            bool needsChanging = ((newState > min || itemThatChanged.Item2 > min) &&
                                 (newState < max || itemThatChanged.Item2 < max));

            if (needsChanging)
            {
                // Workaround for needing to re-set a value (see item causing throw below)
                List<Tuple<StateVariable, int>> list = new List<Tuple<StateVariable,int>>(_svValueList);

                // Update all the other states
                for (int i = 0; i < list.Count; i++)
                {
                    Tuple<StateVariable, int> t = list[i];
                        
                    StateVariable stateVar = t.Item1;
                    int value = t.Item2.ToInt();

                    // we can skip this SV since we already know it changed.
                    if (!stateVar.Equals(sv))
                    {
                        // apply the delta change to it
                        value += delta;

                        // set the value in the SV
                        stateVar.Value = value;

                        // tell everyone else "I" changed
                        stateVar.FireChangeNotification(this, eSvChangeType.Value);
                    }
                    else 
                    {
                        // For the changed state variable, its current value becomes the new stored
                        // value.
                        value = stateVar.Value.ToInt();
                    }

                    /// The int in the tuple is an offset from the current value of the SoftLink
                    /// When values are changed, the offset is readjusted
                    _svValueList[i] = TupMaker.Make(stateVar, value);
                }
            }
        }
        
        protected override void OnOffChanged(object Sender, StateVariable sv, eSvChangeType type)
        {
            // When the link is switched back on, the current values become the new stored values,
            // so changes made while it was off are not applied as a jump.
            if (sv.UnitValue == 1.0 && type == eSvChangeType.Value)
            {
                List<Tuple<StateVariable, int>> list = new List<Tuple<StateVariable, int>>(_svValueList);

                // Update all the other states
                for (int i = 0; i < list.Count; i++)
                {
                    Tuple<StateVariable, int> t = _svValueList[i];
                    _svValueList[i] = TupMaker.Make(t.Item1, t.Item1.Value.ToInt());
                }
            }
        }

        //as long as its non-empty and not of length 2 its ok
        public override bool HQThingsAreAppropriateForControlType(IEnumerable<IHiQnetThing> hqThings)
        {
            //make sure it's not null or length zero
            if (!base.HQThingsAreAppropriateForControlType(hqThings))
                return false;

            bool badLengthFlag = false;

            //make sure that all svs are not of length 2
            foreach (IDeviceStateVariable x in hqThings.Cast<IDeviceStateVariable>())
            {
                // Two-entry lists are rejected; unlike the radio link, this link does not take
                // switch-like values. Unicode values are rejected straight away.
                if (x.GetList().Length == 2)
                    badLengthFlag = true;

                if (x.DataType == eSvValueTypes.Unicode)
                    return false;
            }

            return !badLengthFlag;
        }

        public override void Dispose()
        {
            DetachHQThings(_svValueList.Select<Tuple<StateVariable, int>, StateVariable>(x => x.Item1).ToList<StateVariable>());
            _svValueList.Clear();

            base.Dispose();
        }

        public override string ToString()
        {
            return "Soft Link";
        }

        /// <summary>
        /// Used for making tuples in one line of code (magic compilor stuff)
        /// </summary>
        private static class TupMaker
        {
            public static Tuple<T1, T2> Make<T1, T2>(T1 val1, T2 val2)
            {
                return new Tuple<T1, T2>(val1, val2);
            }
        }

        public override Enum LinkType
        {
            get { return StateVariableLinkTypes.Soft; }
        }

        public override System.Xml.Linq.XElement ToXml()
        {
            XElement xe = base.ToXml();

            XElement xeHolder = new XElement("SoftLinkAdditionalInfo");
            // Stored values are written by position, so FromXml restores them only when the state
            // variables are attached in the same order.
            xeHolder.Add(new XElement("SVCount", _svValueList.Count));

            for (int i = 0; i < _svValueList.Count; i++)
                xeHolder.Add(new XElement(string.Format("Offset{0}", i), _svValueList[i].Item2));

            xe.Add(xeHolder);

            return xe;
        }

        public override void FromXml(System.Xml.Linq.XElement r)
        {
            base.FromXml(r);

            XElement softLinkInfo = r.Element("SoftLinkAdditionalInfo");

            if (softLinkInfo != null)
            {
                // A missing SVCount or OffsetN element, or text that is not an integer, throws
                // here.
                int count = int.Parse(softLinkInfo.Element("SVCount").Value);

                for (int i = 0; i < count; i++)
                {
                    int val = int.Parse(softLinkInfo.Element(string.Format("Offset{0}", i)).Value);

                    // Saved entries beyond the attached count are ignored, and attached entries
                    // without a saved value keep their current value.
                    if (_svValueList.Count > i)
                    {
                        if (!_svValueList[i].Item2.Equals(val))
                        {
                            Tuple<StateVariable, int> newTup = new Tuple<StateVariable, int>(_svValueList[i].Item1, val);
                            _svValueList[i] = newTup;
                        }
                    } 
                }
            }
        }
    }
}
