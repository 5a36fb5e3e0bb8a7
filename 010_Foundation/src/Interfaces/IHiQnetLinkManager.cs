/*
 * Central contract for HiQnet links. It records which HiQnet things are attached to which link and
 * which link virtual device hosts each link. Callers check whether a link can be created, then
 * create, rename, retype, rehost and delete links, and attach or detach things either by key or by
 * instance. Lookups run from a link to its host and from an attached thing back to its link.
 * Linking can be suspended for given state variable addresses, and older project data is loaded
 * through the Pre16 methods.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Caliburn.Micro;
using Foundation.Enumerations;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IHiQnetLinkManager : IHaveDefaultState, IDependency, IDisposable
    {
        /// <summary>
        /// Records that the thing with svKey is attached to linkKey. UnregisterAttachedHQThing
        /// removes that record using only the thing's key.
        /// </summary>
        void RegisterAttachedHQThing(IVenueElementKey svKey, IVenueElementKey linkKey);

        void UnregisterAttachedHQThing(IVenueElementKey svKey);

        void RegisterLinkModel(IVenueElementKey linkKey, IVenueElementKey linkVDKey);

        void UnregisterLinkModel(IVenueElementKey linkKey);

        void RenameLink(IVenueElementKey linkKey, string newName);

        bool CanCreateLogicLink(IDeviceStateVariable incomingSV, IDeviceStateVariable logicSV, IEnumerable<IDeviceStateVariable> svsToIgnoreCurrentAttachementState);

        bool CanCreateObjectLink(IEnumerable<IHiQnetObject> objectsToLink);

        void ChangeLinkType(IVenueElementKey linkKey, StateVariableLinkTypes newType);

        void ChangeLinkHost(IVenueElementKey linkKey, IVenueElementKey newVirtualDeviceKey);

        bool IsAnyHQThingInALink(IEnumerable<IVenueElementKey> svKeys);

        bool IsAnyHQThingInALink(IEnumerable<IHiQnetThing> hqThings);

        bool IsHQThingInALink(IVenueElementKey svKey);

        void DeleteLink(IVenueElementKey linkModelKey);

        IEnumerable<IHiQnetLinkObject> GetAllLinkObjects();

        IEnumerable<IHiQnetLinkObject> FindCompatibleLinksForHQThings(IEnumerable<IHiQnetThing> hqThings);

        IHiQnetLinkObject FindLink(IVenueElementKey linkKey);

        IHiQnetLinkVirtualDevice FindLinkVD(IVenueElementKey linkVDKey);

        IVenueElementKey FindHostingDeviceForLink(IVenueElementKey linkKey);

        IVenueElementKey FindLinkForAttachedHQThing(IVenueElementKey attachedSV);

        IHiQnetLinkObject CreateNewHiQnetLink(string linkName, Enum linkType, IEnumerable<IHiQnetThing> hqThingsForLink, IHiQnetLinkVirtualDevice hostingVirtualDevice, HiQnetThingType hqThingType);

        ILinkController FactoryNewLinkController(Enum linkType, IHiQnetLinkObject linkModel);

        IHiQnetLinkOnOffSV FactoryNewLinkOnOffSVForLink(IHiQnetLinkObject linkModel, ushort svID);

        void DetachHQThingsFromLink(IVenueElementKey linkKey, IEnumerable<IVenueElementKey> svKeys);

        void DetachHQThingFromLink(IVenueElementKey svKey);

        void AttachHQThingsToLink(IVenueElementKey link, IEnumerable<IVenueElementKey> svKeys);

        void AttachHQThingsToLink(IVenueElementKey link, IEnumerable<IHiQnetThing> hqThings);

        /// <summary>
        /// Returns an IDisposable for the suspension of the given addresses, and
        /// IsStateVariableSuspended checks one address.
        /// </summary>
        IDisposable SuspendLinkingOfSVs(IEnumerable<StateVariableAddress> svAddressesToSuspend);

        bool IsStateVariableSuspended(StateVariableAddress svAddress);



        void LeavePre16LegacyLoadLinkingDataPackage(Pre16LegacyLoadLinkingDataPackage packageToLeave);
        /// <summary>
        /// Loads one link from older project data, given its key, address, link type, attached
        /// state variables, controller XML and parent folder key.
        /// </summary>
        void Pre16LegacyLoadLink(IVenueElementKey objectKey, IQNetAddress objectAddress, StateVariableLinkTypes linkType, List<IDeviceStateVariable> attachedSVs, XElement controllerXML, IVenueElementKey parentFolderKey);



    }
}
