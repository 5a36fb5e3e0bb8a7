/*
 * Holds HiQnet objects, finds them by key or by address, and announces additions, removals and
 * address changes. Each change has a broad event as well as a keyed Subscribe and UnSubscribe pair
 * for callbacks about a single object. Removal is split into a removing notification and a removed
 * notification.
 */
using Foundation.Interfaces;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IHiQnetObjectCollectionManager
    {
        event HiQnetObjectEventDelegate HiQnetObjectAdded;

        void SubscribeForHiQnetObjectAdded(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback);

        void UnSubscribeFromHiQNetObjectAdded(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback);

        event HiQnetObjectEventDelegate HiQnetObjectRemoving;

        void SubscribeForHiQnetObjectRemoving(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback);

        void UnSubscribeFromHiQNetObjectRemoving(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback);

        event HiQnetObjectEventDelegate HiQnetObjectRemoved;

        void SubscribeForHiQnetObjectRemoved(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback);

        void UnSubscribeFromHiQNetObjectRemoved(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback);

        event HiQnetObjectEventDelegate HiQnetObjectAddressChanged;

        /// <summary>
        /// A second address event with its own delegate type, and unlike the other events it has no
        /// keyed Subscribe pair.
        /// </summary>
        event LegacyHiQnetObjectAddressChangingHandler LegacyHiQnetObjectAddressChanged;

        void SubscribeForHiQnetObjectAddressChanged(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback);

        void UnSubscribeFromHiQNetObjectAddressChanged(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback);

        IHiQnetObject FindObjectByKey(IVenueElementKey key);

        IHiQnetObject FindObjectByAddress(IQNetAddress iqAddress);

        /// <summary>
        /// Adding and removing each return a bool result that callers can check.
        /// </summary>
        bool AddHiQnetObject(IHiQnetObject hiQnetObject);

        bool RemoveHiQnetObject(IHiQnetObject hiQnetObject);

        /// <summary>
        /// Receives the object together with both its old and its new address.
        /// </summary>
        void NotifyOfHiQnetObjectAddressChanged(IHiQnetObject hiQnetObject, IQNetAddress addressOld,
            IQNetAddress addressNew);
    }
}
