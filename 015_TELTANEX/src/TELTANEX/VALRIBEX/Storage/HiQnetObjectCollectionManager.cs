using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    /*
     * 'HiQnetObjectCollectionManager' is a singleton operating under the assumption that there
     * is a single list of HiQnetObjects that the entire system should be aware of.
     */

    public class HiQnetObjectCollectionManager : IHiQnetObjectCollectionManager
    {
        #region Attributes

        private Dictionary<IVenueElementKey, IHiQnetObject> _flatHiQnetObjects;
        private MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate> _objectAddedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate> _objectRemovingEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate> _objectRemovedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate> _objectAddressChangedEventSubscribers;
        private static HiQnetObjectCollectionManager _instance;

        #endregion Attributes

        #region Constructors
        /// <summary>
        /// Private as required by the singleton structure
        /// </summary>
        private HiQnetObjectCollectionManager()
        {
            _flatHiQnetObjects = new Dictionary<IVenueElementKey, IHiQnetObject>();
            _objectAddedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate>();
            _objectRemovingEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate>();
            _objectRemovedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate>();
            _objectAddressChangedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate>();
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// The instance of this singleton class
        /// </summary>
        public static HiQnetObjectCollectionManager Instance
        {
            // Null until CreateInstance is called, and again after DestroyInstance.
            get { return _instance; }
        }

        /// <summary>
        /// Flat dictionary collection of all systems HiQnetObjects
        /// </summary>
        protected Dictionary<IVenueElementKey, IHiQnetObject> FlatHiQnetObjects
        {
            get { return _flatHiQnetObjects; }
        }

        protected MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate> ObjectAddedEventSubscribers
        {
            get { return _objectAddedEventSubscribers; }
        }

        protected MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate> ObjectRemovingEventSubscribers
        {
            get { return _objectRemovingEventSubscribers; }
        }

        protected MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate> ObjectRemovedEventSubscribers
        {
            get { return _objectRemovedEventSubscribers; }
        }

        protected MultiValueDictionary<IVenueElementKey, HiQnetObjectEventDelegate> ObjectAddressChangedEventSubscribers
        {
            get { return _objectAddressChangedEventSubscribers; }
        }
        #endregion Properties

        #region Events

        // Preferred global HiQnetObjectAdded Event
        public event HiQnetObjectEventDelegate HiQnetObjectAdded;

        /// <summary>
        /// Subscribe to be noticed only when a specific venueElement is added to the collection
        /// </summary>
        public void SubscribeForHiQnetObjectAdded(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback)
        {
            // A callback registered for a key that is not in the collection yet fires once that
            // key is added. Subscriptions stay in place after the callback fires.
            ObjectAddedEventSubscribers.Add(hiQnetObjectKey, callback);
        }

        public void UnSubscribeFromHiQNetObjectAdded(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback)
        {
            // Unsubscribing from a key with no subscribers does nothing.
            if (ObjectAddedEventSubscribers.ContainsKey(hiQnetObjectKey))
            {
                // Only this key's subscription is removed. The same callback registered under
                // other keys stays.
                ObjectAddedEventSubscribers.RemoveValue(hiQnetObjectKey, callback);
            }
        }

        private void NotifyOfHiQnetObjectAdded(IVenueElementKey hiQnetObjectKey)
        {
            // The global HiQnetObjectAdded notice
            if (HiQnetObjectAdded != null) // only if there are subscribers
                HiQnetObjectAdded(hiQnetObjectKey);

            // The per object notice
            if (ObjectAddedEventSubscribers.ContainsKey(hiQnetObjectKey))
            {
                // The per-key list is copied first, so a callback can subscribe or unsubscribe for
                // this key without changing the list being walked. Callbacks added during the walk
                // are not called this time.
                foreach (var callback in ObjectAddedEventSubscribers[hiQnetObjectKey].ToList())
                {
                    callback(hiQnetObjectKey);
                }
            }
        }

        // Preferred global HiQnetObjectRemoving Event
        public event HiQnetObjectEventDelegate HiQnetObjectRemoving;

        /// <summary>
        /// Subscribe to be noticed before a specific venueElement is removed from the collection
        /// </summary>
        public void SubscribeForHiQnetObjectRemoving(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback)
        {
            // Per-key Removing callbacks run while the object can still be found by key.
            ObjectRemovingEventSubscribers.Add(hiQnetObjectKey, callback);
        }

        public void UnSubscribeFromHiQNetObjectRemoving(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback)
        {
            if (ObjectRemovingEventSubscribers.ContainsKey(hiQnetObjectKey))
            {
                ObjectRemovingEventSubscribers.RemoveValue(hiQnetObjectKey, callback);
            }
        }

        /// <summary>
        /// Must be called before the item is removed from the collection 
        /// </summary>
        /// <param name="hiQnetObjectKey"> The key for the object that is about to be removed</param>
        private void NotifyOfHiQnetObjectRemoving(IVenueElementKey hiQnetObjectKey)
        {
            // Global HiQnetObjectRemoving notice
            if (HiQnetObjectRemoving != null) // only if there are subscribers
                HiQnetObjectRemoving(hiQnetObjectKey);

            // The per object notice
            if (ObjectRemovingEventSubscribers.ContainsKey(hiQnetObjectKey))
            {
                // Copied for the same reason as in the added notice: a callback may unsubscribe
                // itself while the list is being walked.
                foreach (var callback in ObjectRemovingEventSubscribers[hiQnetObjectKey].ToList())
                {
                    callback(hiQnetObjectKey);
                }
            }
        }

        // Preferred global HiQnetObjectRemoved Event
        public event HiQnetObjectEventDelegate HiQnetObjectRemoved;

        /// <summary>
        /// Subscribe to be noticed after a specific venueElement is removed from the collection
        /// </summary>
        public void SubscribeForHiQnetObjectRemoved(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback)
        {
            // Per-key Removed callbacks run after the object is gone from the collection.
            ObjectRemovedEventSubscribers.Add(hiQnetObjectKey, callback);
        }

        public void UnSubscribeFromHiQNetObjectRemoved(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback)
        {
            if (ObjectRemovedEventSubscribers.ContainsKey(hiQnetObjectKey))
            {
                ObjectRemovedEventSubscribers.RemoveValue(hiQnetObjectKey, callback);
            }
        }

        /// <summary>
        /// Should be called after the item is removed from the collection 
        /// </summary>
        /// <param name="hiQnetObjectKey"> The key for the object that was removed</param>
        private void NotifyOfHiQnetObjectRemoved(IVenueElementKey hiQnetObjectKey)
        {
            // Global HiQnetObjectRemoved notice
            if (HiQnetObjectRemoved != null) // only if there are subscribers
                HiQnetObjectRemoved(hiQnetObjectKey);

            // The per object notice
            if (ObjectRemovedEventSubscribers.ContainsKey(hiQnetObjectKey))
            {
                // Copied so that a callback that unsubscribes during the walk cannot break the
                // loop.
                foreach (var callback in ObjectRemovedEventSubscribers[hiQnetObjectKey].ToList())
                {
                    callback(hiQnetObjectKey);
                }
            }
        }

        // Preferred global HiQnetObjectAddressChanged Event
        public event HiQnetObjectEventDelegate HiQnetObjectAddressChanged;

        public event LegacyHiQnetObjectAddressChangingHandler LegacyHiQnetObjectAddressChanged;

        /// <summary>
        /// Subscribe to be noticed only when a specific hiqnetObject's address is changed
        /// </summary>
        public void SubscribeForHiQnetObjectAddressChanged(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback)
        {
            // Per-key subscribers get only the key. They do not get the old or new address.
            ObjectAddressChangedEventSubscribers.Add(hiQnetObjectKey, callback);
        }

        public void UnSubscribeFromHiQNetObjectAddressChanged(IVenueElementKey hiQnetObjectKey, HiQnetObjectEventDelegate callback)
        {
            if (ObjectAddressChangedEventSubscribers.ContainsKey(hiQnetObjectKey))
            {
                ObjectAddressChangedEventSubscribers.RemoveValue(hiQnetObjectKey, callback);
            }
        }

        private void NotifyOfHiQnetObjectAddressChanged(IVenueElementKey hiQnetObjectKey)
        {
            // The global HiQnetObjectAddressChanged notice
            if (HiQnetObjectAddressChanged != null) // only if there are subscribers
                HiQnetObjectAddressChanged(hiQnetObjectKey);

            // The per object notice
            if (ObjectAddressChangedEventSubscribers.ContainsKey(hiQnetObjectKey))
            {
                // Copied so that a callback can change this key's subscriptions during the walk
                // without breaking it.
                foreach (var callback in ObjectAddressChangedEventSubscribers[hiQnetObjectKey].ToList())
                {
                    callback(hiQnetObjectKey);
                }
            }
        }

        /// <summary>
        /// Legacy listeners get only the two addresses, not the object or its key.
        /// </summary>
        private void NotifyLegacyOfHiQnetObjectAddressChanged(IQNetAddress addressOld, IQNetAddress addressNew)
        {
            // The legacy HiQnetObjectAddressChanged notice
            if (LegacyHiQnetObjectAddressChanged != null) // only if there are subscribers
                LegacyHiQnetObjectAddressChanged(addressOld, addressNew);
        }
        #endregion Event

        #region Querries

        public int ObjectCount()
        {
            return FlatHiQnetObjects.Count;
        }

        /// <summary>
        /// Searches the collection for a hiQnetObject with the given key
        /// Return the located HiQnetObject or null if it doesn't exist in the collection
        /// </summary>
        public IHiQnetObject FindObjectByKey(IVenueElementKey key)
        {
            // A null key counts as not found, because a dictionary lookup with a null key would
            // throw.
            if (key == null)
            {
                return null;
            }

            return FlatHiQnetObjects.ContainsKey(key)
                ? FlatHiQnetObjects[key]
                : null;
        }

        public IHiQnetObject FindObjectByAddress(IQNetAddress iqAddress)
        {
            // This is a linear scan, and the first match wins. If two objects share an address,
            // which one comes back is not fixed. Each stored object must have a non-null
            // IQAddress, or this throws.
            return FlatHiQnetObjects.Values.FirstOrDefault(x => x.IQAddress.Equals(iqAddress));
        }
        #endregion Querries

        #region Commands

        /// <summary>
        /// The addition of HiQnetObject should go through here.
        /// </summary>
        public bool AddHiQnetObject(IHiQnetObject hiQnetObject)
        {
            //This collection may already have this HiQnetObject, if not add it
            if (FlatHiQnetObjects.ContainsKey(hiQnetObject.Key))
            {
                // A duplicate key leaves the stored object as it is and fires no notices.
                TelnetLog.Fail("Cannot add the same HiQnetObject twice");
                return false;
            }

            // The key is known to be absent here, so the indexer only inserts. Subscribers are
            // told only after the object can be found by key.
            FlatHiQnetObjects[hiQnetObject.Key] = hiQnetObject;
            NotifyOfHiQnetObjectAdded(hiQnetObject.Key);

            return true;
        }

        /// <summary>
        /// The removal of HiQnetObject should go through here.
        /// </summary>
        public bool RemoveHiQnetObject(IHiQnetObject hiQnetObject)
        {
            // A null key would make the dictionary throw, so it is logged and refused here. Name,
            // IQAddress and type are logged to identify the object.
            if (hiQnetObject.Key == null)
            {
                TelnetLog.Fail("HiQnetObject key is null --> Name: {0}, Address: {1}, Type: {2}", hiQnetObject.Name, hiQnetObject.IQAddress.ToString(), hiQnetObject.GetType().ToString());
                return false;
            }

            //Only a HiQnetObject held by this collection can be removed
            if (!FlatHiQnetObjects.ContainsKey(hiQnetObject.Key))
            {
                // Removing an object that is not held fires no notices and returns false.
                return false;
            }

            // Both notices run while the object is still in the collection, so a lookup by its key
            // still finds it. If this removal moved above the call, Removing subscribers would see
            // an object that is already gone.
            NotifyOfHiQnetObjectRemoving(hiQnetObject.Key);
            // The Removed notice comes after this line, so FindObjectByKey returns null for this
            // key during it.
            FlatHiQnetObjects.Remove(hiQnetObject.Key);     // remove this after notify of HiQnetObjectRemoving but before notifying the others

            NotifyOfHiQnetObjectRemoved(hiQnetObject.Key);

            return true;
        }

        /// <summary>
        /// The change of address of a HiQnetObject should notify here.
        /// </summary>
        public void NotifyOfHiQnetObjectAddressChanged(IHiQnetObject hiQnetObject, IQNetAddress addressOld, IQNetAddress addressNew)
        {
            // The key-based event fires before the legacy event. The legacy event gets the old and
            // new addresses but no key.
            NotifyOfHiQnetObjectAddressChanged(hiQnetObject.Key); // Notify the newest global event first
            NotifyLegacyOfHiQnetObjectAddressChanged(addressOld, addressNew); // The legacy event gets the older notice
        }

        /// <summary>
        /// Dispose of the collection and remove the refenrence to the singleton
        /// </summary>
        /// <returns>True if the singleton instance was cleared, false if there was no instance to clear</returns>
        public static bool DestroyInstance()
        {
            if (_instance != null)
            {
                _instance.Dispose();
                // Once cleared, Instance returns null until CreateInstance runs again.
                _instance = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every collection is nulled, so any command or query other than ClearCollection throws
        /// afterwards. The public events keep their subscribers.
        /// </summary>
        public void Dispose()
        {
            _flatHiQnetObjects = null;
            _objectAddedEventSubscribers = null;
            _objectRemovingEventSubscribers = null;
            _objectRemovedEventSubscribers = null;
            _objectAddressChangedEventSubscribers = null;
        }

        #endregion Commands

        #region Testing

        /// <summary>
        /// Reset the contents of this collection manager
        /// </summary>
        public void ClearCollection()
        {
            // The null checks let this run after Dispose, when every collection is null.
            if (FlatHiQnetObjects != null) { FlatHiQnetObjects.Clear(); }
            if (ObjectAddedEventSubscribers != null) { ObjectAddedEventSubscribers.Clear(); }
            if (ObjectRemovingEventSubscribers != null) { ObjectRemovingEventSubscribers.Clear(); }
            if (ObjectRemovedEventSubscribers != null) { ObjectRemovedEventSubscribers.Clear(); }
            if (ObjectAddressChangedEventSubscribers!= null) { ObjectAddressChangedEventSubscribers.Clear(); }
        }

        /// <summary>
        /// This only creates an instance if none exists. It returns false, and keeps the current
        /// instance and its contents, when one is already present.
        /// </summary>
        public static bool CreateInstance()
        {
            // Needed to be able to test the singleton
            if (_instance == null)
            {
                _instance = new HiQnetObjectCollectionManager();
                return true;
            }
            return false;
        }
        #endregion Testing
    }

}
