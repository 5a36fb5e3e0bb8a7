/*
 * Publishes change notifications for HiQnet links, the HiQnet things attached to them, link
 * virtual devices and link folders. Changes come in through four NotifyOf methods, one for each
 * delegate family. Each of these takes the affected key and an enum that names the kind of change.
 * Listeners can attach to the broad events. They can also register a callback against a single
 * element key through the paired Subscribe and Unsubscribe methods. The base interfaces add
 * default-state and dependency contracts.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IHiQnetLinkEventService : IHaveDefaultState, IDependency
    {
        /// <summary>
        /// These six events share the HiQnetLinkChanged delegate and cover a link being added or
        /// deleted and its host, folder, name and type changing. NotifyOfHiQnetLinkChanged receives
        /// a LinkChangeType for this group.
        /// </summary>
        event HiQnetLinkChanged LinkAdded;
        event HiQnetLinkChanged LinkDeleted;
        event HiQnetLinkChanged LinkChangedHost;
        event HiQnetLinkChanged LinkChangedFolder;
        event HiQnetLinkChanged LinkNameChanged;
        event HiQnetLinkChanged LinkTypeChanged;

        /// <summary>
        /// Attach and detach share one delegate type, and the matching NotifyOf method also
        /// receives the keys of the affected things.
        /// </summary>
        event HiQnetLinkHiQnetThingsChanged LinkHiQnetThingsAttached;
        event HiQnetLinkHiQnetThingsChanged LinkHiQnetThingsDetached;

        /// <summary>
        /// Deletion is the only link virtual device event declared here.
        /// </summary>
        event HiQnetLinkVirtualDeviceChanged LinkVirtualDeviceDeleted;

        /// <summary>
        /// The folder events follow the link group and cover adding, deleting, moving into another
        /// folder and renaming.
        /// </summary>
        event HiQnetLinkFolderChanged LinkFolderAdded;
        event HiQnetLinkFolderChanged LinkFolderDeleted;
        event HiQnetLinkFolderChanged LinkFolderChangedFolder;
        event HiQnetLinkFolderChanged LinkFolderNameChanged;

        void NotifyOfHiQnetLinkChanged(IVenueElementKey linkKey, LinkChangeType type);

        /// <summary>
        /// affectedHiQnetThingKeys lists the things involved for the given link key, and type tells
        /// attachment from detachment.
        /// </summary>
        void NotifyOfHiQnetLinkHiQnetThingsChanged(IVenueElementKey linkKey, IEnumerable<IVenueElementKey> affectedHiQnetThingKeys, LinkHiQnetThingChangeType type);

        void NotifyOfHiQnetLinkVirtualDeviceChanged(IVenueElementKey linkVirtualDeviceKey, LinkVirtualDeviceChangeType type);

        void NotifyOfHiQnetLinkFolderChanged(IVenueElementKey linkFolderKey, LinkFolderChangeType type);

        /// <summary>
        /// Each Subscribe method ties a callback to one link, virtual device or folder key, while
        /// the events above take no key.
        /// </summary>
        void SubscribeToLinkAdded(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void SubscribeToLinkDeleted(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void SubscribeToLinkChangedHost(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void SubscribeToLinkChangedFolder(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void SubscribeToLinkTypeChanged(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void SubscribeToLinkNameChanged(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void SubscribeToLinkHiQnetThingsAttached(IVenueElementKey hiQnetLinkKey, HiQnetLinkHiQnetThingsChanged callback);

        void SubscribeToLinkHiQnetThingsDetached(IVenueElementKey hiQnetLinkKey, HiQnetLinkHiQnetThingsChanged callback);

        void SubscribeToLinkVirtualDeviceDeleted(IVenueElementKey hiQnetLinkVirtualDeviceKey, HiQnetLinkVirtualDeviceChanged callback);

        void SubscribeToLinkFolderAdded(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback);

        void SubscribeToLinkFolderDeleted(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback);

        void SubscribeToLinkFolderChangedFolder(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback);

        void SubscribeToLinkFolderNameChanged(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback);

        /// <summary>
        /// Each Unsubscribe method takes the same key and delegate types as its Subscribe
        /// counterpart, so removal needs the key and callback that were used to register.
        /// </summary>
        void UnsubscribeToLinkAdded(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void UnsubscribeToLinkDeleted(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void UnsubscribeToLinkChangedHost(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void UnsubscribeToLinkChangedFolder(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void UnsubscribeToLinkNameChanged(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void UnsubscribeToLinkTypeChanged(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback);

        void UnsubscribeToLinkHiQnetThingsAttached(IVenueElementKey hiQnetLinkKey, HiQnetLinkHiQnetThingsChanged callback);

        void UnsubscribeToLinkHiQnetThingsDetached(IVenueElementKey hiQnetLinkKey, HiQnetLinkHiQnetThingsChanged callback);

        void UnsubscribeToLinkVirtualDeviceDeleted(IVenueElementKey hiQnetLinkVirtualDeviceKey, HiQnetLinkVirtualDeviceChanged callback);

        void UnsubscribeToLinkFolderAdded(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback);

        void UnsubscribeToLinkFolderDeleted(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback);

        void UnsubscribeToLinkFolderChangedFolder(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback);

        void UnsubscribeToLinkFolderNameChanged(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback);
    }
}
