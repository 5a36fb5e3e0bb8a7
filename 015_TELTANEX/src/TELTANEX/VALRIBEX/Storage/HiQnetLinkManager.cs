/*
 * Keeps two maps, from each attached HiQnet thing's key to its link's key and from each link's key
 * to its hosting link virtual device's key, plus a list of suspended state variable addresses.
 * Lookups chain through them: FindLink goes from the link key to the host device key through the
 * map, then to the device through the object manager, then to the model with that key on the
 * device. A link can be found only after RegisterLinkModel has been called for it. Edits to an
 * existing link go through ChangeLink, which calls the link's own undoable method, while creation
 * and deletion are handed to the Caretaker as undo commands. RevertToDefault, which Dispose also
 * calls, empties all three collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Enumerations;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Linking.Undo;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Tracks which HiQnet thing is attached to which link and which link virtual device hosts each
    /// link, and makes the link changes as undoable commands.
    /// </summary>
    public class HiQnetLinkManager : IHiQnetLinkManager
    {
        private readonly IHiQnetLinkServicePackage _hqLinkServicePackage;

        private readonly IVenueElementKeyFactory _keyFactory;

        private readonly IStateMachine _stateMachine;

        /// <summary>
        /// Handed on to the link controllers; may be null.
        /// </summary>
        private readonly IDiscoveryManager _discoveryManager;

        /// <summary>
        /// Attached state variable or object key to the key of its link.
        /// </summary>
        private readonly Dictionary<IVenueElementKey, IVenueElementKey> _attachedHQThingsToLinks;

        /// <summary>
        /// Link key to the key of the link virtual device hosting it.
        /// </summary>
        private readonly Dictionary<IVenueElementKey, IVenueElementKey> _linksToHostVDs;

        /// <summary>
        /// One entry per suspension, so overlapping suspensions of one address each hold it.
        /// </summary>
        private readonly List<StateVariableAddress> _suspendedSVAddresses;

        /// <summary>
        /// The discovery manager is only stored and passed to each link controller this class
        /// makes.
        /// </summary>
        public HiQnetLinkManager(IHiQnetLinkServicePackage hqLinkServicePackage, IVenueElementKeyFactory keyFactory, IStateMachine stateMachine, IDiscoveryManager discoveryManager)
        {
            _hqLinkServicePackage = hqLinkServicePackage;
            _keyFactory = keyFactory;
            _stateMachine = stateMachine;
            _discoveryManager = discoveryManager;
            _attachedHQThingsToLinks = new Dictionary<IVenueElementKey, IVenueElementKey>();
            _linksToHostVDs = new Dictionary<IVenueElementKey, IVenueElementKey>();
            _suspendedSVAddresses = new List<StateVariableAddress>();
        }

        public void RegisterAttachedHQThing(IVenueElementKey svKey, IVenueElementKey linkKey)
        {
            // The indexer assignment below replaces an existing entry rather than throwing as
            // Dictionary.Add would, so after the assert a second registration moves the thing to
            // the new link.
            TelnetLog.Assert(!_attachedHQThingsToLinks.ContainsKey(svKey), "HiQnet thing is already attached to a link");
            _attachedHQThingsToLinks[svKey] = linkKey;
        }

        public void UnregisterAttachedHQThing(IVenueElementKey svKey)
        {
            // Removing a key that is not in the map leaves it unchanged.
            _attachedHQThingsToLinks.Remove(svKey);
        }

        /// <summary>
        /// A link is registered again when its device reads it from XML, so this overwrites.
        /// </summary>
        public void RegisterLinkModel(IVenueElementKey linkKey, IVenueElementKey linkVDKey)
        {
            _linksToHostVDs[linkKey] = linkVDKey;
        }

        public void UnregisterLinkModel(IVenueElementKey linkKey)
        {
            _linksToHostVDs.Remove(linkKey);
        }

        public void RenameLink(IVenueElementKey linkKey, string newName)
        {
            ChangeLink(linkKey, "Could not rename link", link => link.UndoableRenameLink(newName));
        }

        /// <summary>
        /// Every edit to an existing link shares this lookup, so a key that is not registered logs
        /// the given failure text and makes no change.
        /// </summary>
        private void ChangeLink(IVenueElementKey linkKey, string failure, Action<IHiQnetLinkObject> change)
        {
            IHiQnetLinkObject link = FindLink(linkKey);
            if (link != null)
                change(link);
            else
                TelnetLog.Fail(failure);
        }

        public bool CanCreateLogicLink(IDeviceStateVariable incomingSV, IDeviceStateVariable logicSV, IEnumerable<IDeviceStateVariable> svsToIgnoreCurrentAttachementState)
        {
            return LinkItemHelpers.CanAttachSVs(new List<IHiQnetThing> { incomingSV, logicSV }, this, false, null, svsToIgnoreCurrentAttachementState);
        }

        public bool CanCreateObjectLink(IEnumerable<IHiQnetObject> objectsToLink)
        {
            return LinkItemHelpers.CanAttachObjects(objectsToLink.Cast<IHiQnetThing>(), this);
        }

        public void ChangeLinkType(IVenueElementKey linkKey, StateVariableLinkTypes newType)
        {
            ChangeLink(linkKey, "Could not change link type", link => link.UndoableChangeLinkType(newType));
        }

        public void ChangeLinkHost(IVenueElementKey linkKey, IVenueElementKey newVirtualDeviceKey)
        {
            ChangeLink(linkKey, "Could not change link host", link => link.UndoableChangeHost(newVirtualDeviceKey));
        }

        public bool IsAnyHQThingInALink(IEnumerable<IVenueElementKey> svKeys)
        {
            // Any stops at the first attached key, and an empty sequence gives false.
            return svKeys.Any(IsHQThingInALink);
        }

        public bool IsAnyHQThingInALink(IEnumerable<IHiQnetThing> hqThings)
        {
            return hqThings.Any(x => IsHQThingInALink(x.Key));
        }

        public bool IsHQThingInALink(IVenueElementKey svKey)
        {
            // The null check comes first because Dictionary.ContainsKey throws on a null key.
            return svKey != null && _attachedHQThingsToLinks.ContainsKey(svKey);
        }

        public void DeleteLink(IVenueElementKey linkModelKey)
        {
            // The delete command is given the host device's key, so a link with no registered host
            // cannot be deleted and only logs a failure.
            IVenueElementKey vdKey = FindHostingDeviceForLink(linkModelKey);
            if (vdKey != null)
                Caretaker.Instance.ExecuteAdd(new HiQnetLinkingUndoDeleteLink(linkModelKey, vdKey, _hqLinkServicePackage));
            else
                TelnetLog.Fail("Could not delete link");
        }

        public IEnumerable<IHiQnetLinkObject> GetAllLinkObjects()
        {
            // A link whose host device no longer resolves, or whose device has no model with its
            // key, is left out. ToList builds the result now, so later register or unregister
            // calls do not change a list already returned.
            return _linksToHostVDs.Keys.Select(FindLink).Where(x => x != null).ToList();
        }

        public IEnumerable<IHiQnetLinkObject> FindCompatibleLinksForHQThings(IEnumerable<IHiQnetThing> hqThings)
        {
            return GetAllLinkObjects().Where(x => x.CanAcceptHQThings(hqThings)).ToList();
        }

        public IHiQnetLinkObject FindLink(IVenueElementKey linkKey)
        {
            IHiQnetLinkVirtualDevice vd = FindLinkVD(FindHostingDeviceForLink(linkKey));
            // Returns null when the link has no registered host, the host key does not resolve to
            // a link virtual device, or the device holds no model with this key.
            return vd == null ? null : vd.LinkModels.FirstOrDefault(x => x.Key.Equals(linkKey));
        }

        public IHiQnetLinkVirtualDevice FindLinkVD(IVenueElementKey linkVDKey)
        {
            return _hqLinkServicePackage.HQObjectManager.FindObjectByKey(linkVDKey) as IHiQnetLinkVirtualDevice;
        }

        public IVenueElementKey FindHostingDeviceForLink(IVenueElementKey linkKey)
        {
            IVenueElementKey vdKey;
            // The null guard is needed because TryGetValue throws on a null key.
            return linkKey != null && _linksToHostVDs.TryGetValue(linkKey, out vdKey) ? vdKey : null;
        }

        public IVenueElementKey FindLinkForAttachedHQThing(IVenueElementKey attachedSV)
        {
            IVenueElementKey linkKey;
            return attachedSV != null && _attachedHQThingsToLinks.TryGetValue(attachedSV, out linkKey) ? linkKey : null;
        }

        /// <summary>
        /// Makes the link on the given device as one undoable step; null when it could not be made.
        /// </summary>
        public IHiQnetLinkObject CreateNewHiQnetLink(string linkName, Enum linkType, IEnumerable<IHiQnetThing> hqThingsForLink, IHiQnetLinkVirtualDevice hostingVirtualDevice, HiQnetThingType hqThingType)
        {
            // The key is made here, before the command runs, so the new link can be looked up by
            // it afterwards.
            var package = new HiQnetLinkCreationPackage
            {
                Key = _keyFactory.MakeNewKey(VenueElementKeyType.HiQnetLink),
                Name = linkName,
                LinkType = linkType,
                SupportedHiQnetThingType = hqThingType,
                LinkedSVKeys = hqThingsForLink.Select(x => x.Key).ToList()
            };

            // When the Caretaker reports the command failed, null is returned instead of looking
            // the link up.
            if (!Caretaker.Instance.ExecuteAdd(new HiQnetLinkingUndoCreateLink(package, hostingVirtualDevice.Key, _hqLinkServicePackage)))
            {
                return null;
            }
            return FindLink(package.Key);
        }

        public ILinkController FactoryNewLinkController(Enum linkType, IHiQnetLinkObject linkModel)
        {
            // ObjectExact is not a StateVariableLinkTypes value, so it is tested on its own before
            // the switch below.
            if (ObjectLinkTypes.ObjectExact.Equals(linkType))
                return new ObjectExactLinkController(linkModel, _hqLinkServicePackage, _stateMachine, _discoveryManager);

            if (linkType is StateVariableLinkTypes)
            {
                // The panel designer names links by value kind: IntContinuous keeps any values
                // equal, IntPush moves integers by steps, and of two-state values BoolPush keeps one
                // on while BoolContinuous also lets all go off.
                switch ((StateVariableLinkTypes)linkType)
                {
                    // Each older type name shares a case with its value-kind name, so both kinds
                    // of saved type make the same controller.
                    case StateVariableLinkTypes.Exact:
                    case StateVariableLinkTypes.IntContinuous:
                        return new ExactLinkController(linkModel, _hqLinkServicePackage, _stateMachine, _discoveryManager);
                    case StateVariableLinkTypes.Soft:
                    case StateVariableLinkTypes.IntPush:
                        return new SoftLinkController(linkModel, _hqLinkServicePackage, _stateMachine, _discoveryManager);
                    case StateVariableLinkTypes.Radio:
                    case StateVariableLinkTypes.BoolPush:
                        // The flag given to RadioLinkController is what separates Radio and
                        // BoolPush (false) from RadioOff and BoolContinuous (true).
                        return new RadioLinkController(false, linkModel, _hqLinkServicePackage, _stateMachine, _discoveryManager);
                    case StateVariableLinkTypes.RadioOff:
                    case StateVariableLinkTypes.BoolContinuous:
                        return new RadioLinkController(true, linkModel, _hqLinkServicePackage, _stateMachine, _discoveryManager);
                }
            }

            // Reached for any other Enum, and for any StateVariableLinkTypes value not listed
            // above.
            TelnetLog.Fail("No link controller for link type " + linkType);
            return null;
        }

        /// <summary>
        /// A new link is switched on.
        /// </summary>
        public IHiQnetLinkOnOffSV FactoryNewLinkOnOffSVForLink(IHiQnetLinkObject linkModel, ushort svID)
        {
            // When linkModel is not an Object, the cast gives null and the new variable is made
            // with no parent.
            return new HiQnetLinkOnOffSV(svID, linkModel as Object, _keyFactory.MakeNewKey(VenueElementKeyType.StateVariableKey));
        }

        public void DetachHQThingsFromLink(IVenueElementKey linkKey, IEnumerable<IVenueElementKey> svKeys)
        {
            ChangeLink(linkKey, "Could not find link to detach from", link => link.UndoableDetachHQThings(svKeys));
        }

        public void DetachHQThingFromLink(IVenueElementKey svKey)
        {
            // The link is found through the attachment map, and only this one key is detached from
            // it.
            DetachHQThingsFromLink(FindLinkForAttachedHQThing(svKey), new List<IVenueElementKey> { svKey });
        }

        public void AttachHQThingsToLink(IVenueElementKey link, IEnumerable<IVenueElementKey> svKeys)
        {
            ChangeLink(link, "Could not find link to attach to", linkModel => linkModel.UndoableAttachHQThings(svKeys));
        }

        public void AttachHQThingsToLink(IVenueElementKey link, IEnumerable<IHiQnetThing> hqThings)
        {
            // The keys are copied into a list once, so the undoable attach gets a fixed set.
            AttachHQThingsToLink(link, hqThings.Select(x => x.Key).ToList());
        }

        public IDisposable SuspendLinkingOfSVs(IEnumerable<StateVariableAddress> svAddressesToSuspend)
        {
            // The addresses are copied so that the later resume removes exactly these ones, even
            // if the caller's sequence changes.
            var addresses = svAddressesToSuspend.ToList();
            _suspendedSVAddresses.AddRange(addresses);
            // List.Remove takes out one matching entry per call. For example, if address A is
            // suspended twice, the list holds [A, A], and disposing the first suspension leaves
            // [A], so A stays suspended until the second is disposed too.
            return new LinkingSuspension(() => addresses.ForEach(x => _suspendedSVAddresses.Remove(x)));
        }

        public bool IsStateVariableSuspended(StateVariableAddress svAddress)
        {
            // Contains matches addresses by equality, not by reference, so an equal address made
            // elsewhere is still found.
            return _suspendedSVAddresses.Contains(svAddress);
        }

        /// <summary>
        /// Each legacy link is rebuilt whole by Pre16LegacyLoadLink, so nothing is held back here.
        /// </summary>
        public void LeavePre16LegacyLoadLinkingDataPackage(Pre16LegacyLoadLinkingDataPackage packageToLeave)
        {
        }

        /// <summary>
        /// Rebuilds a link of a file older than version 16 on the link virtual device at its address.
        /// </summary>
        public void Pre16LegacyLoadLink(IVenueElementKey objectKey, IQNetAddress objectAddress, StateVariableLinkTypes linkType, List<IDeviceStateVariable> attachedSVs, XElement controllerXML, IVenueElementKey parentFolderKey)
        {
            // A legacy link's address names its hosting link device by node and virtual device,
            // with the object part set to 0.
            var vd = _hqLinkServicePackage.HQObjectManager.FindObjectByAddress(new IQNetAddress(objectAddress.node, objectAddress.vd, 0)) as IHiQnetLinkVirtualDevice;
            if (vd == null)
            {
                TelnetLog.Fail("Could not find the linking virtual device of a legacy link");
                return;
            }

            // The link is rebuilt at the object number from its legacy address and keeps the key
            // it was saved with.
            IHiQnetLinkObject link = vd.LinkObjectFactory(objectAddress.Obj, objectKey);
            link.SupportedHQThingType = HiQnetThingType.STATE_VARIABLE;
            link.SetLinkType(linkType);
            link.LinkControl.FromXml(controllerXML);
            link.LinkControl.AttachHQThings(attachedSVs);
            // The link is added to its device only after its type, controller data and state
            // variables are set.
            vd.AddLink(link);

            // Folder membership is restored only when the legacy link had a parent folder.
            if (parentFolderKey != null)
            {
                _hqLinkServicePackage.HQLinkFolderManager.RegisterChildToFolder(link.Key, parentFolderKey);
            }
        }

        /// <summary>
        /// Only the bookkeeping is cleared; no link, device or suspension object is disposed here.
        /// </summary>
        public void RevertToDefault()
        {
            _attachedHQThingsToLinks.Clear();
            _linksToHostVDs.Clear();
            _suspendedSVAddresses.Clear();
        }

        public void Dispose()
        {
            RevertToDefault();
        }

        /// <summary>
        /// Returned by SuspendLinkingOfSVs, so linking stays suspended until the caller disposes
        /// it.
        /// </summary>
        private class LinkingSuspension : IDisposable
        {
            private Action _resume;

            public LinkingSuspension(Action resume)
            {
                _resume = resume;
            }

            public void Dispose()
            {
                // Clearing the action makes a second Dispose do nothing. Without this, the same
                // addresses would be removed again and could take away entries held by another
                // suspension.
                if (_resume != null)
                {
                    _resume();
                    _resume = null;
                }
            }
        }
    }

    /// <summary>
    /// The state variable of a link that switches it on (1) or off (0).
    /// </summary>
    public class HiQnetLinkOnOffSV : StateVariable, IHiQnetLinkOnOffSV
    {
        public HiQnetLinkOnOffSV(ushort id, Object parent, IVenueElementKey key)
            : base(HiQnetLinkObject.LINKING_OBJECT_CLASS_ID, id, parent, key)
        {
            Name = "Link On";
            // As an unsigned value with a range of 0 to 1, the variable carries only the on and
            // off states.
            DataType = eSvValueTypes.UInt;
            Min = 0u;
            Max = 1u;
            DefaultValue = 1u;
        }
    }
}
