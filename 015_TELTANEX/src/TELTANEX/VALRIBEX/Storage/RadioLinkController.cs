using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Foundation.Enumerations;

namespace TELTANEX.VALRIBEX.Storage
{
    public sealed class RadioLinkController : StateVariableLinkControllerBase, IRadioLinkController
    {
        //constants for serialization
        private string RADIO_LINK_ADDITIONAL_INFO = "RadioLinkAdditionalInfo";
        private string LAST_TURNED_ON_SV_ADDRESS = "LastTurnedOnSVAddress";

        List<StateVariable> _svList;
        readonly bool _allowsOff;     //only one SV must always be on
        StateVariable _lastTurnedOn;

        public RadioLinkController(bool allowsOff,
                                   IHiQnetLinkObject linkModel,
                                   IHiQnetLinkServicePackage hqLinkServicePackage,
                                   IStateMachine stateMachine,
                                   IDiscoveryManager discoveryManager) :
                                   base(linkModel, hqLinkServicePackage, stateMachine, discoveryManager)
        {
            _svList = new List<StateVariable>();
            _allowsOff = allowsOff;
        }

        public override IEnumerable<IHiQnetThing> GetHQThings()
        {
            return _svList;
        }

        /// <summary>
        /// Remove attached SVs from the Radio Link
        /// </summary>
        /// <param name="hqThings"></param>
        public override void DetachHQThings(IEnumerable<IHiQnetThing> hqThings)
        {
            foreach (IHiQnetThing thing in hqThings)
            {
                StateVariable sv = thing as StateVariable;

                if (sv != null)
                    _svList.Remove(sv);
            }

            base.DetachHQThings(hqThings);
        }

        /// <summary>
        /// Check to see if all members of the list are enums with length 2
        /// </summary>
        /// <param name="hqThings">list of objects to check</param>
        /// <returns></returns>
        public override bool HQThingsAreAppropriateForControlType(IEnumerable<IHiQnetThing> hqThings)
        {
            //make sure it's not null or length zero
            if (!base.HQThingsAreAppropriateForControlType(hqThings))
                return false;

            //get all the SVs that we can enumerate
            var result = hqThings.OfType<IDeviceStateVariable>();

            //check to see if all items are in the list
            return result.All(sv => sv.GetList().Length == 2);
        }

        //our RALRAREX link type is AllOff except 1
        public override ushort RALRAREXLinkType
        {
            // Gives 1 when off is allowed and 0 otherwise.
            get { return _allowsOff ? (ushort)1 : (ushort)0; }
        }

        public bool AllowsOff
        {
            get { return _allowsOff; }
        }

        public override void AttachHQThings(IEnumerable<IHiQnetThing> hqThings)
        {
            foreach (IHiQnetThing thing in hqThings)
            {
                StateVariable sv = thing as StateVariable;

                if (sv != null)
                    _svList.Add(sv);
            }

            base.AttachHQThings(hqThings);
        }

        public override XElement ToXml()
        {
            XElement xdoc = base.ToXml();

            XElement radioLinkInfo = new XElement(RADIO_LINK_ADDITIONAL_INFO);

            if (_lastTurnedOn != null)
                radioLinkInfo.Add(new XElement(LAST_TURNED_ON_SV_ADDRESS, _lastTurnedOn.Address.ToXml().ToString()));

            xdoc.Add(radioLinkInfo);

            return xdoc;
        }

        public override void FromXml(XElement r)
        {
            base.FromXml(r);
            
            //startup information

            XElement radioLinkInfo = r.Element(RADIO_LINK_ADDITIONAL_INFO);

            if (radioLinkInfo != null)
            {
                XElement lastOn = radioLinkInfo.Element(LAST_TURNED_ON_SV_ADDRESS);

                if(lastOn != null)
                {
                    // The stored address is a serialized XML string inside the element text, so it
                    // is parsed a second time here.
                    XElement svAddressXml = XElement.Parse(lastOn.Value.ToString());

                    if(svAddressXml != null)
                    {
                        StateVariableAddress svAddress = new StateVariableAddress(svAddressXml);
                        // The saved address is matched only against state variables already
                        // attached, so FromXml has effect only after AttachHQThings; an unmatched
                        // address leaves _lastTurnedOn as it was.
                        StateVariable svFound = this._svList.Find(d => d.Address.Equals(svAddress));

                        if(svFound != null)
                            this._lastTurnedOn = svFound;
                    }
                }
            }
        }

        /// <summary>
        /// An attached SV informs us that its state changed
        /// We check to see if we want to inform other SVs to turn off or turn back on
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="sv"></param>
        /// <param name="type"></param>
        protected override void OnAttachedSVChanged(object Sender, StateVariable sv, eSvChangeType type)
        {
            // If item was deleted
            if (type == eSvChangeType.Object)
            {
                // A deleted state variable can no longer be the last one turned on.
                if (this._lastTurnedOn == sv)
                    this._lastTurnedOn = null;

                return;
            }

            // Return if should ignore link, if link is suspended, or if this was already handled to prevent infinite loop
            if (ShouldIngoreLink() || (LinkingSuspended()))
                return;

            // While the link is off nothing is changed; only the last one switched on is tracked,
            // so it can be applied when the link comes back on.
            if (this.OnOffStateVariable.UnitValue == 0) // If link is off, only track what was last turned on, then return
            {
                if (sv.UnitValue == 0 && sv == _lastTurnedOn)
                    _lastTurnedOn = null;

                if (sv.UnitValue == 1)
                    _lastTurnedOn = sv;
            }
            else // If link is on, handle radio link functionality
            {
                if (Sender == this || IsStateVariableSuspended(sv))
                    return;
            
                // The loop works on a copy so attach or detach calls during the notifications
                // don't change the list being enumerated.
                List<StateVariable> svListCopy = new List<StateVariable>(this._svList);

                /// If link doesn't allow off and all SVs go off, turn back on the SV that turned off all the others
                if (!_allowsOff)
                {
                    // When off is not allowed and this change left every state variable at 0, the
                    // one that changed is switched back on so one always stays on.
                    if (svListCopy.All(sv4 => sv4.UnitValue == 0))
                    {
                        // The switch back on runs on its own thread after a short wait, so it
                        // takes effect after the turn-off notifications below have been raised.
                        Thread tr = new Thread(new ThreadStart(() => TurnSVBackOn(sv)));
                        tr.Start();
                    }
                }

                // Turn other SVs off
                svListCopy.ForEach(sv2 =>
                    {
                        // Others are cleared only when the changed one went to 1. Every state
                        // variable, the changed one included, is then notified with this link as
                        // sender so the echoes return early.
                        if (sv2 != sv && sv.UnitValue == 1)
                            sv2.UnitValue = (double)0;

                        sv2.FireChangeNotification(this, eSvChangeType.Value);
                    });
            }
        }

        /// <summary>
        /// Waits briefly before turning SVs back on so the UI can adjust to the change
        /// </summary>
        /// <param name="sv">The SV to turn back on</param>
        private void TurnSVBackOn(StateVariable sv)
        {
            Thread.Sleep(100);
            /// Turn back on SV that turned on last regardless of whether radio link restores only that SV back on or if refreshes to the most recently changed one
            sv.UnitValue = 1;
            sv.FireChangeNotification(this, eSvChangeType.Value);
        }

        protected override void OnOffChanged(object Sender, StateVariable sv, eSvChangeType type)
        {
            // If link comes back on, update the other SVs with the last SV that was turned on 
            if (type != eSvChangeType.Object && sv.UnitValue == 1 && _lastTurnedOn != null)
                OnAttachedSVChanged(null, _lastTurnedOn, eSvChangeType.Value);
        }

        public override void Dispose()
        {
            // A copy is detached because DetachHQThings removes items from _svList.
            DetachHQThings(_svList.ToList<StateVariable>());
            _svList.Clear();

            base.Dispose();
        }

        public override string ToString()
        {
            return _allowsOff ? "Radio Link w/ Off" : "Radio Link";
        }

        public override Enum LinkType
        {
            get { return _allowsOff ? StateVariableLinkTypes.RadioOff : StateVariableLinkTypes.Radio; }
        }
    }

}
