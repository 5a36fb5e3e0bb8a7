/*
 * Keeps a list of attached HiQnet objects and, when a state variable on one of them changes value,
 * copies that value to the state variable with the same ID on every other attached object. Attach
 * and detach update the local list first and then pass the full input on to the base class.
 * Dispose detaches a snapshot of the list, then clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using Foundation.Enumerations;

namespace TELTANEX.VALRIBEX.Storage
{
    public class ObjectExactLinkController : ObjectLinkControllerBase, IObjectExactLinkController
    {
        /// <summary>
        /// Holds only the IHiQnetObject items given to AttachHQThings; other thing types are passed
        /// to the base class but not tracked here.
        /// </summary>
        List<IHiQnetObject> _objectList;

        public ObjectExactLinkController(IHiQnetLinkObject linkModel,
                                         IHiQnetLinkServicePackage hqLinkServicePackage,
                                         IStateMachine stateMachine,
                                         IDiscoveryManager discoveryManager) :
                                  base(linkModel, hqLinkServicePackage, stateMachine, discoveryManager)
        {
            _objectList = new List<IHiQnetObject>();
        }

        /// <summary>
        /// Switching the link back on does not resync values, so edits made while it was off stay
        /// as they are.
        /// </summary>
        protected override void OnOffChanged(object Sender, StateVariable sv, eSvChangeType type)
        {
        }

        public override IEnumerable<IHiQnetThing> GetHQThings()
        {
            return _objectList;
        }

        public override void DetachHQThings(IEnumerable<IHiQnetThing> hqThings)
        {
            foreach (IHiQnetThing thing in hqThings)
            {
                IHiQnetObject obj = thing as IHiQnetObject;

                if (obj != null)
                    _objectList.Remove(obj);
            }

            base.DetachHQThings(hqThings);
        }

        public override void AttachHQThings(IEnumerable<IHiQnetThing> hqThings)
        {
            // Items that are not IHiQnetObject are dropped here, and an object attached twice is
            // listed twice.
            IEnumerable<IHiQnetObject> objs = hqThings.OfType<IHiQnetObject>();
            _objectList.AddRange(objs);

            base.AttachHQThings(hqThings);
        }

        public override Enum LinkType
        {
            get { return ObjectLinkTypes.ObjectExact; }
        }

        public override void Dispose()
        {
            // A copy is passed because DetachHQThings removes items from _objectList while looping
            // over its argument, and modifying the list being enumerated would throw.
            DetachHQThings(_objectList.ToList<IHiQnetObject>());

            _objectList.Clear();

            base.Dispose();
        }

        /// <summary>
        /// An attached object informs us that its SV value changed
        /// We check to see if we should inform other objects there SV to update
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="sv"></param>
        /// <param name="type"></param>
        protected override void OnAttachedObjectSVChanged(object Sender, StateVariable sv, eSvChangeType type)
        {
            // Only value changes are relayed, and nothing propagates while the link's on/off
            // variable is 0. The Sender == this check drops notifications caused by this link's
            // own writes, which stops endless echoing.
            if (type != eSvChangeType.Value ||
                (Sender == this) ||
                LinkingSuspended() ||
                ShouldIngoreLink() ||
                OnOffStateVariable.UnitValue == 0 ||
                IsStateVariableSuspended(sv))
                return;

            // Write back to all of the other attached StateVariables
            foreach (IHiQnetObject o in _objectList)
            {
                // Skips the object that owns the changed variable (matched by key) and any object
                // without that SV ID; for example, if SV 5 changes on A, then B and C get SV 5 set
                // when they have it.
                if (!o.Key.Equals(sv.Parent.Key) && o.ContainsSVID(sv.ID))
                {
                    StateVariable svToSet = o.GetStateVariable(sv.ID) as StateVariable;
                    // Passing this as the sender marks the write, so the notification it triggers
                    // is ignored by the check above.
                    svToSet.SetValue(this, sv.Value);
                }
            }
        }

        public override string ToString()
        {
            return "Object Exact Link";
        }
    }
}
