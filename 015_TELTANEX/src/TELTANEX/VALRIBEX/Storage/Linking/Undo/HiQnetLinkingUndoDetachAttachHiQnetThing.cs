/*
 * Undo commands that attach things to, or detach them from, a link. The base class stores the link
 * key and a copy of the affected keys, and resolves them again each time it runs. For each key it
 * tries state variables first and HiQnet objects second. The detach command detaches in Execute,
 * does nothing in Unexecute and ExecuteFinish, and reattaches the same things in UnexecuteFinish.
 */
using System.Collections.Generic;
using System.Linq;

using Foundation;
using Foundation.Interfaces;


namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public abstract class HiQnetLinkingUndoAttachDetachBase : ICommand, ILoadContrioServer
    {
        private IVenueElementKey _hqLinkKey;

        private List<IVenueElementKey> _affectedHQThingKeys;

        private IHiQnetLinkServicePackage _hqLinkServicePackage;

        public HiQnetLinkingUndoAttachDetachBase(IVenueElementKey linkKey, IEnumerable<IVenueElementKey> affectedHQThingKeys, IHiQnetLinkServicePackage hqLinkServicePackage)
        {
            _hqLinkServicePackage = hqLinkServicePackage;
            _hqLinkKey = linkKey;
            // The sequence is enumerated once here, so later changes to the caller's source do not
            // change what the command acts on.
            _affectedHQThingKeys = affectedHQThingKeys.ToList();
        }

        public abstract bool Execute();

        public abstract bool Unexecute();

        public bool DetachHiQnetThings()
        {
            IHiQnetLinkObject link = _hqLinkServicePackage.HQLinkManager.FindLink(_hqLinkKey);

            List<IHiQnetThing> linkedHQThings = GetHiQnetThings();

            link.LinkControl.DetachHQThings(linkedHQThings);

            // The Removed event reports every stored key, even those that no longer resolve. The
            // Added event in AttachHiQnetThings reports only the keys of things that were found.
            _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkHiQnetThingsChanged(_hqLinkKey, _affectedHQThingKeys, LinkHiQnetThingChangeType.Removed);

            NotifyHostNodeOfChange(link, "linkable hiqnet things detached");

            return true;
        }

        public bool AttachHiQnetThings()
        {
            IHiQnetLinkObject link = _hqLinkServicePackage.HQLinkManager.FindLink(_hqLinkKey);

            List<IHiQnetThing> linkableHQThings = GetHiQnetThings();

            link.LinkControl.AttachHQThings(linkableHQThings);

            _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkHiQnetThingsChanged(_hqLinkKey, linkableHQThings.Select(x => x.Key), LinkHiQnetThingChangeType.Added);

            NotifyHostNodeOfChange(link, "linkable hiqnet things attached");

            return true;
        }

        /// <summary>
        /// A host node of the wrong type is only logged; the attach or detach still returns true.
        /// </summary>
        private void NotifyHostNodeOfChange(IHiQnetLinkObject link, string reason)
        {
            ICanHostHiQnetLinks linkingHostingNode = link.INode as ICanHostHiQnetLinks;

            if (linkingHostingNode != null)
            {
                linkingHostingNode.PickNewMarker(reason);
            }
            else
            {
                TelnetLog.Fail("Hosting node of link is not the right type");
            }
        }

        /// <summary>
        /// Keys found by neither manager are logged and skipped, so the list can be shorter than
        /// the keys. For example, three keys with one missing give two things.
        /// </summary>
        private List<IHiQnetThing> GetHiQnetThings()
        {
            List<IHiQnetThing> hqThings = new List<IHiQnetThing>();

            foreach (IVenueElementKey key in _affectedHQThingKeys)
            {
                IDeviceStateVariable stateVariable = _hqLinkServicePackage.HQStateVariableManager.FindStateVariableByKey(key);
                if (stateVariable != null)
                {
                    hqThings.Add(stateVariable);
                    continue;
                }

                IHiQnetObject hqObject = _hqLinkServicePackage.HQObjectManager.FindObjectByKey(key);
                if (hqObject != null)
                {
                    hqThings.Add(hqObject);
                    continue;
                }

                TelnetLog.Fail("Cound not find hiqnet thing for linking undo");
            }

            return hqThings;
        }
    }

    public class HiQnetLinkingUndoDetachHiQnetThing : HiQnetLinkingUndoAttachDetachBase, IFinishCommand
    {
        /// <summary>
        /// Wraps the single key in a one-item list and passes it to the general constructor.
        /// </summary>
        public HiQnetLinkingUndoDetachHiQnetThing(IVenueElementKey linkKey, IVenueElementKey removedHQThingKey, IHiQnetLinkServicePackage hqLinkServicePackage) : 
            this(linkKey, new List<IVenueElementKey>{removedHQThingKey}, hqLinkServicePackage) { }

        public HiQnetLinkingUndoDetachHiQnetThing(IVenueElementKey linkKey, IEnumerable<IVenueElementKey> removedHQThingKeys, IHiQnetLinkServicePackage hqLinkServicePackage) : 
            base(linkKey, removedHQThingKeys, hqLinkServicePackage) { }

        public override bool Execute()
        {
            return DetachHiQnetThings();
        }

        public override bool Unexecute()
        {
            // Makes no change; the detached things are put back in UnexecuteFinish.
            return true;
        }

        public bool ExecuteFinish()
        {
            return true;
        }

        public bool UnexecuteFinish()
        {
            // Reattaches the things from the stored keys, resolving them again at this point.
            return AttachHiQnetThings();
        }
    }
}
