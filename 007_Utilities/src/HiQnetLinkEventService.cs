using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;

//Namespace for files that contain implementations for Utilities
namespace Utilities
{
    /// <summary>
    /// Central hub for link, link folder, attached device and virtual device change notifications.
    /// Each kind of change has one global event, which fires for every element, and one keyed
    /// subscriber table, which fires only for the element whose key was used when subscribing.
    /// </summary>
    public class HiQnetLinkEventService : IHiQnetLinkEventService
    {
        #region Private Definitions

        /// <summary>
        /// Per-element subscriber tables, one per kind of change. A key can map to several
        /// callbacks. Callbacks stay here until they are unsubscribed or until RevertToDefault
        /// clears the table.
        /// </summary>
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged> _linkAddedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged> _linkDeletedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged> _linkNameChangedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged> _linkTypeChangedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged> _linkChangedHostEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged> _linkChangedFolderEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkHiQnetThingsChanged> _linkHiQnetThingsAttachedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkHiQnetThingsChanged> _linkHiQnetThingsDetachedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkVirtualDeviceChanged> _linkVirtualDeviceDeletedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkFolderChanged> _linkFolderAddedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkFolderChanged> _linkFolderRemovedEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkFolderChanged> _linkFolderChangedFolderEventSubscribers;
        private MultiValueDictionary<IVenueElementKey, HiQnetLinkFolderChanged> _linkFolderNameChangedEventSubscribers;
        
        /// <summary>
        /// Held only so RevertToDefault can look at the global events when it clears the service.
        /// </summary>
        private List<MulticastDelegate> _linkEvents;
        /// <summary>
        /// Held only so RevertToDefault can walk every subscriber table without naming each field.
        /// A table created in the constructor but not added here would be neither checked nor
        /// cleared at shutdown.
        /// </summary>
        private List<IDictionary> _eventSubscriberDictionaries;
        #endregion

        #region PrivateData
        /// <summary>
        /// Set only by Dispose. RevertToDefault clears the tables but leaves this flag alone, so
        /// the service stays usable after a revert.
        /// </summary>
        private bool _isDisposed;
        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Creates a Link Event instance
        /// </summary>
        public HiQnetLinkEventService()
        {
            //Create the Multivaluedictionarys
            _linkAddedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged>();
            _linkDeletedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged>();
            _linkNameChangedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged>();
            _linkTypeChangedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged>();
            _linkChangedHostEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged>();
            _linkChangedFolderEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkChanged>();
            _linkHiQnetThingsAttachedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkHiQnetThingsChanged>();
            _linkHiQnetThingsDetachedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkHiQnetThingsChanged>();
            _linkVirtualDeviceDeletedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkVirtualDeviceChanged>();
            _linkFolderAddedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkFolderChanged>();
            _linkFolderRemovedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkFolderChanged>();
            _linkFolderChangedFolderEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkFolderChanged>();
            _linkFolderNameChangedEventSubscribers = new MultiValueDictionary<IVenueElementKey, HiQnetLinkFolderChanged>();

            //list to track the dictionaries to facilitate clean up
            _eventSubscriberDictionaries = new List<IDictionary>();

            // This list must hold every subscriber table declared above. Add any new table here
            // too, or it escapes the shutdown check.
            _eventSubscriberDictionaries.Add(_linkAddedEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkDeletedEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkNameChangedEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkTypeChangedEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkChangedHostEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkChangedFolderEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkHiQnetThingsAttachedEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkHiQnetThingsDetachedEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkVirtualDeviceDeletedEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkFolderAddedEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkFolderRemovedEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkFolderChangedFolderEventSubscribers);
            _eventSubscriberDictionaries.Add(_linkFolderNameChangedEventSubscribers);

            //list to track the events to facilitate clean up
            _linkEvents = new List<MulticastDelegate>();

            // These events are read here, inside the constructor, before any handler can have been
            // attached.
            _linkEvents.Add(LinkAdded);
            _linkEvents.Add(LinkDeleted);
            _linkEvents.Add(LinkNameChanged);
            _linkEvents.Add(LinkTypeChanged);
            _linkEvents.Add(LinkChangedHost);
            _linkEvents.Add(LinkChangedFolder);
            _linkEvents.Add(LinkHiQnetThingsAttached);
            _linkEvents.Add(LinkHiQnetThingsDetached);
            _linkEvents.Add(LinkVirtualDeviceDeleted);
            _linkEvents.Add(LinkFolderAdded);
            _linkEvents.Add(LinkFolderDeleted);
            _linkEvents.Add(LinkFolderChangedFolder);
            _linkEvents.Add(LinkFolderNameChanged);
        }
        #endregion

        #region Private Accessor
        /// <summary>
        /// Private Accessor to determine if this object has been disposed.
        /// </summary>
        private bool IsDisposed
        {
            // Every public and notify method reads this property. A disposed service therefore
            // logs a failure on each call and then does nothing, rather than throwing.
            get
            {
                if (_isDisposed)
                {
                    TelnetLog.Fail("Tried to use a disposed link event service");
                }
                // After Dispose, subscribe, unsubscribe and notify calls are all ignored. Callers
                // get no error other than the log entry.
                return _isDisposed;
            }
        }
        #endregion

        #region Link Added Event

        public event HiQnetLinkChanged LinkAdded;

        /// <summary>
        /// Subscribes to the Link Added event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkAdded(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            // Subscribing after dispose is dropped silently, so the callback will never be
            // invoked.
            if (IsDisposed)
            {
                return;
            }

            _linkAddedEventSubscribers.Add(hiQnetLinkKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link Added event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkAdded(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            // The key is checked first so that unsubscribing from an element that never had
            // subscribers is a no-op. Unsubscribing a callback that was never added is ignored the
            // same way.
            if (_linkAddedEventSubscribers.ContainsKey(hiQnetLinkKey))
            {
                _linkAddedEventSubscribers.RemoveValue(hiQnetLinkKey, callback);
            }
        }

        /// <summary>
        /// Delivery order is always the same: global LinkAdded handlers first, then callbacks
        /// registered for this link's key.
        /// </summary>
        private void NotifyOfLinkAdded(HiQnetLinkChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            // The event is read and checked for null just before it is raised. A handler removed
            // between the check and the call can still run once.
            if (LinkAdded != null)
            {
                LinkAdded(message);
            }

            // Only subscribers for message.LinkKey are called. A message for a link with no keyed
            // subscribers reaches only the global event.
            if(_linkAddedEventSubscribers.ContainsKey(message.LinkKey))
            {
                // ToList copies the callbacks before the loop. A callback can then subscribe or
                // unsubscribe on this same table, for example removing itself once the link is
                // added, without breaking the enumeration. A callback removed mid-loop still runs
                // in this round if it was already in the copy.
                foreach (HiQnetLinkChanged callback in _linkAddedEventSubscribers[message.LinkKey].ToList())
                {
                    // An exception thrown by a callback stops delivery to the callbacks after it
                    // and travels up to the caller of NotifyOfHiQnetLinkChanged.
                    callback(message);
                }
            }
        }

        #endregion

        #region Link Deleted Event 

        public event HiQnetLinkChanged LinkDeleted;

        /// <summary>
        /// Subscribes to the Link Deleted event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkDeleted(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            // Keyed by the link. Subscribers hear only about the deletion of that one link.
            _linkDeletedEventSubscribers.Add(hiQnetLinkKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link Deleted event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkDeleted(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkDeletedEventSubscribers.ContainsKey(hiQnetLinkKey))
            {
                _linkDeletedEventSubscribers.RemoveValue(hiQnetLinkKey, callback);
            }
        }

        /// <summary>
        /// Same order as the other notifications: the global event first, then keyed callbacks from
        /// a copied list, so a callback may unsubscribe itself while the deleted link is being
        /// handled.
        /// </summary>
        private void NotifyOfLinkDeleted(HiQnetLinkChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkDeleted != null)
            {
                LinkDeleted(message);
            }

            if(_linkDeletedEventSubscribers.ContainsKey(message.LinkKey))
            {
                // The copy allows a callback to unsubscribe during delivery. This is common on
                // deletion, when listeners tear themselves down.
                foreach (HiQnetLinkChanged callback in _linkDeletedEventSubscribers[message.LinkKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link Name Changed Event 

        public event HiQnetLinkChanged LinkNameChanged;

        /// <summary>
        /// Subscribes to the Link Name Changed event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkNameChanged(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            _linkNameChangedEventSubscribers.Add(hiQnetLinkKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link Name Changed event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkNameChanged(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkNameChangedEventSubscribers.ContainsKey(hiQnetLinkKey))
            {
                _linkNameChangedEventSubscribers.RemoveValue(hiQnetLinkKey, callback);
            }
        }

        /// <summary>
        /// Global handlers run before the per-link callbacks, from a copy of the callback list.
        /// </summary>
        private void NotifyOfLinkNameChanged(HiQnetLinkChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkNameChanged != null)
            {
                LinkNameChanged(message);
            }

            if (_linkNameChangedEventSubscribers.ContainsKey(message.LinkKey))
            {
                foreach (HiQnetLinkChanged callback in _linkNameChangedEventSubscribers[message.LinkKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link Type Changed Event 

        public event HiQnetLinkChanged LinkTypeChanged;

        /// <summary>
        /// Subscribes to the Link Type Changed event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkTypeChanged(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            _linkTypeChangedEventSubscribers.Add(hiQnetLinkKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link Type Changed event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkTypeChanged(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkTypeChangedEventSubscribers.ContainsKey(hiQnetLinkKey))
            {
                _linkTypeChangedEventSubscribers.RemoveValue(hiQnetLinkKey, callback);
            }
        }

        /// <summary>
        /// Global handlers run before the per-link callbacks, from a copy of the callback list.
        /// </summary>
        private void NotifyOfLinkTypeChanged(HiQnetLinkChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkTypeChanged != null)
            {
                LinkTypeChanged(message);
            }

            if (_linkTypeChangedEventSubscribers.ContainsKey(message.LinkKey))
            {
                foreach (HiQnetLinkChanged callback in _linkTypeChangedEventSubscribers[message.LinkKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link Changed Host Event 

        public event HiQnetLinkChanged LinkChangedHost;

        /// <summary>
        /// Subscribes to the HiQnet Link Host Key Changed event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkChangedHost(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            _linkChangedHostEventSubscribers.Add(hiQnetLinkKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the HiQnet Link Host Key Changed event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkChangedHost(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkChangedHostEventSubscribers.ContainsKey(hiQnetLinkKey))
            {
                _linkChangedHostEventSubscribers.RemoveValue(hiQnetLinkKey, callback);
            }
        }

        /// <summary>
        /// Host changes are routed by the link's own key, not by the key of the host.
        /// </summary>
        private void NotifyOfLinkChangedHost(HiQnetLinkChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkChangedHost != null)
            {
                LinkChangedHost(message);
            }

            if(_linkChangedHostEventSubscribers.ContainsKey(message.LinkKey))
            {
                foreach (HiQnetLinkChanged callback in _linkChangedHostEventSubscribers[message.LinkKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link Changed Folder Event

        public event HiQnetLinkChanged LinkChangedFolder;

        /// <summary>
        /// Subscribes to the HiQnet Link Folder Key Changed event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkChangedFolder(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            _linkChangedFolderEventSubscribers.Add(hiQnetLinkKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the HiQnet Link Folder Key Changed event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkChangedFolder(IVenueElementKey hiQnetLinkKey, HiQnetLinkChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkChangedFolderEventSubscribers.ContainsKey(hiQnetLinkKey))
            {
                _linkChangedFolderEventSubscribers.RemoveValue(hiQnetLinkKey, callback);
            }
        }

        /// <summary>
        /// Fired when a link moves to another folder. Routing uses the link key, not the folder
        /// key, so folder-keyed subscribers do not receive it.
        /// </summary>
        private void NotifyOfLinkChangedFolder(HiQnetLinkChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkChangedFolder != null)
            {
                LinkChangedFolder(message);
            }

            if (_linkChangedFolderEventSubscribers.ContainsKey(message.LinkKey))
            {
                foreach (HiQnetLinkChanged callback in _linkChangedFolderEventSubscribers[message.LinkKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link HiQnet Things Attached Event 

        public event HiQnetLinkHiQnetThingsChanged LinkHiQnetThingsAttached;

        /// <summary>
        /// Subscribes to the Link HiQnet Things Attached event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkHiQnetThingsAttached(IVenueElementKey hiQnetLinkKey, HiQnetLinkHiQnetThingsChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            _linkHiQnetThingsAttachedEventSubscribers.Add(hiQnetLinkKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link HiQnet Things Attached event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkHiQnetThingsAttached(IVenueElementKey hiQnetLinkKey, HiQnetLinkHiQnetThingsChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkHiQnetThingsAttachedEventSubscribers.ContainsKey(hiQnetLinkKey))
            {
                _linkHiQnetThingsAttachedEventSubscribers.RemoveValue(hiQnetLinkKey, callback);
            }
        }

        /// <summary>
        /// Message carries the link key and the keys of the affected attached devices. Keyed
        /// subscribers are matched only on the link key, never on the device keys.
        /// </summary>
        private void NotifyOfLinkHiQnetThingsAttached(HiQnetLinkAttachedHiQnetThingsChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkHiQnetThingsAttached != null)
            {
                LinkHiQnetThingsAttached(message);
            }

            if (_linkHiQnetThingsAttachedEventSubscribers.ContainsKey(message.LinkKey))
            {
                foreach (HiQnetLinkHiQnetThingsChanged callback in _linkHiQnetThingsAttachedEventSubscribers[message.LinkKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link HiQnet Things Detached Event 

        public event HiQnetLinkHiQnetThingsChanged LinkHiQnetThingsDetached;

        /// <summary>
        /// Subscribes to the Link HiQnet Things Detached event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkHiQnetThingsDetached(IVenueElementKey hiQnetLinkKey, HiQnetLinkHiQnetThingsChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            _linkHiQnetThingsDetachedEventSubscribers.Add(hiQnetLinkKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link HiQnet Things Detached event
        /// </summary>
        /// <param name="hiQnetLinkKey">HiQnet Link to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkHiQnetThingsDetached(IVenueElementKey hiQnetLinkKey, HiQnetLinkHiQnetThingsChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkHiQnetThingsDetachedEventSubscribers.ContainsKey(hiQnetLinkKey))
            {
                _linkHiQnetThingsDetachedEventSubscribers.RemoveValue(hiQnetLinkKey, callback);
            }
        }

        /// <summary>
        /// Uses the same message type as the attach notification. Subscribers tell attach from
        /// detach only by which event or table they registered with.
        /// </summary>
        private void NotifyOfLinkHiQnetThingsDetached(HiQnetLinkAttachedHiQnetThingsChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkHiQnetThingsDetached != null)
            {
                LinkHiQnetThingsDetached(message);
            }

            if (_linkHiQnetThingsDetachedEventSubscribers.ContainsKey(message.LinkKey))
            {
                foreach (HiQnetLinkHiQnetThingsChanged callback in _linkHiQnetThingsDetachedEventSubscribers[message.LinkKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link Virtual Device Deleted Event 

        public event HiQnetLinkVirtualDeviceChanged LinkVirtualDeviceDeleted;

        /// <summary>
        /// Subscribes to the Link Virtual Device Deleted event
        /// </summary>
        /// <param name="hiQnetLinkVirtualDeviceKey">HiQnet Link Virtual Device Key to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkVirtualDeviceDeleted(IVenueElementKey hiQnetLinkVirtualDeviceKey, HiQnetLinkVirtualDeviceChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            _linkVirtualDeviceDeletedEventSubscribers.Add(hiQnetLinkVirtualDeviceKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link Virtual Device Deleted event
        /// </summary>
        /// <param name="hiQnetLinkVirtualDeviceKey">HiQnet Link Virtual Device to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkVirtualDeviceDeleted(IVenueElementKey hiQnetLinkVirtualDeviceKey, HiQnetLinkVirtualDeviceChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkVirtualDeviceDeletedEventSubscribers.ContainsKey(hiQnetLinkVirtualDeviceKey))
            {
                _linkVirtualDeviceDeletedEventSubscribers.RemoveValue(hiQnetLinkVirtualDeviceKey, callback);
            }
        }

        /// <summary>
        /// Routed by the virtual device key in the message, not by a link key.
        /// </summary>
        private void NotifyOfLinkVirtualDeviceDeleted(HiQnetLinkVirtualDeviceChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkVirtualDeviceDeleted != null)
            {
                LinkVirtualDeviceDeleted(message);
            }

            // The lookup uses message.LinkVirtualDeviceKey. Subscribers must register with the
            // virtual device's key to be called.
            if (_linkVirtualDeviceDeletedEventSubscribers.ContainsKey(message.LinkVirtualDeviceKey))
            {
                foreach (HiQnetLinkVirtualDeviceChanged callback in _linkVirtualDeviceDeletedEventSubscribers[message.LinkVirtualDeviceKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link Folder Added Event

        public event HiQnetLinkFolderChanged LinkFolderAdded;

        /// <summary>
        /// Subscribes to the Link Folder Added event
        /// </summary>
        /// <param name="hiQnetLinkFolderKey">HiQnet Link Folder Folder to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkFolderAdded(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            _linkFolderAddedEventSubscribers.Add(hiQnetLinkFolderKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link Folder Added event
        /// </summary>
        /// <param name="hiQnetLinkFolderKey">HiQnet Link Folder to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkFolderAdded(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkFolderAddedEventSubscribers.ContainsKey(hiQnetLinkFolderKey))
            {
                _linkFolderAddedEventSubscribers.RemoveValue(hiQnetLinkFolderKey, callback);
            }
        }

        /// <summary>
        /// Folder notifications are matched on message.LinkFolderKey. A link key used here finds no
        /// subscribers.
        /// </summary>
        private void NotifyOfLinkFolderAdded(HiQnetLinkFolderChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkFolderAdded != null)
            {
                LinkFolderAdded(message);
            }

            if(_linkFolderAddedEventSubscribers.ContainsKey(message.LinkFolderKey))
            {
                foreach (HiQnetLinkFolderChanged callback in _linkFolderAddedEventSubscribers[message.LinkFolderKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link Folder Deleted Event 

        public event HiQnetLinkFolderChanged LinkFolderDeleted;

        /// <summary>
        /// Subscribes to the Link Folder Deleted event
        /// </summary>
        /// <param name="hiQnetLinkFolderKey">HiQnet Link Folder Folder to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkFolderDeleted(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            // The public name says Deleted, but callbacks are stored in the table named Removed.
            // Both names refer to the same table.
            _linkFolderRemovedEventSubscribers.Add(hiQnetLinkFolderKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link Folder Deleted event
        /// </summary>
        /// <param name="hiQnetLinkFolderKey">HiQnet Link Folder to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkFolderDeleted(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkFolderRemovedEventSubscribers.ContainsKey(hiQnetLinkFolderKey))
            {
                _linkFolderRemovedEventSubscribers.RemoveValue(hiQnetLinkFolderKey, callback);
            }
        }

        /// <summary>
        /// Reads the Removed table, which the Deleted subscribe and unsubscribe methods fill.
        /// </summary>
        private void NotifyOfLinkFolderDeleted(HiQnetLinkFolderChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkFolderDeleted != null)
            {
                LinkFolderDeleted(message);
            }

            if(_linkFolderRemovedEventSubscribers.ContainsKey(message.LinkFolderKey))
            {
                foreach (HiQnetLinkFolderChanged callback in _linkFolderRemovedEventSubscribers[message.LinkFolderKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link Folder Folder Changed Event 

        public event HiQnetLinkFolderChanged LinkFolderChangedFolder;

        /// <summary>
        /// Subscribes to the Link Folder Folder Changed event
        /// </summary>
        /// <param name="hiQnetLinkFolderKey">HiQnet Link Folder Folder to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkFolderChangedFolder(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            _linkFolderChangedFolderEventSubscribers.Add(hiQnetLinkFolderKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link Folder Folder Changed event
        /// </summary>
        /// <param name="hiQnetLinkFolderKey">HiQnet Link Folder to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkFolderChangedFolder(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkFolderChangedFolderEventSubscribers.ContainsKey(hiQnetLinkFolderKey))
            {
                _linkFolderChangedFolderEventSubscribers.RemoveValue(hiQnetLinkFolderKey, callback);
            }
        }

        /// <summary>
        /// Fired when a folder moves into another folder. It is keyed by the folder that moved.
        /// </summary>
        private void NotifyOfLinkFolderChangedFolder(HiQnetLinkFolderChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkFolderChangedFolder != null)
            {
                LinkFolderChangedFolder(message);
            }

            if(_linkFolderChangedFolderEventSubscribers.ContainsKey(message.LinkFolderKey))
            {
                foreach (HiQnetLinkFolderChanged callback in _linkFolderChangedFolderEventSubscribers[message.LinkFolderKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Link Folder Name Changed Event

        public event HiQnetLinkFolderChanged LinkFolderNameChanged;

        /// <summary>
        /// Subscribes to the Link Folder Name Changed event
        /// </summary>
        /// <param name="hiQnetLinkFolderKey">HiQnet Link Folder Folder to subscribe</param>
        /// <param name="callback">Callback that will be hit on an event</param>
        public void SubscribeToLinkFolderNameChanged(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            _linkFolderNameChangedEventSubscribers.Add(hiQnetLinkFolderKey, callback);
        }

        /// <summary>
        /// Unsubscribes to the Link Folder Name Changed event
        /// </summary>
        /// <param name="hiQnetLinkFolderKey">HiQnet Link Folder to unsubscribe</param>
        /// <param name="callback">Callback that was used in the subscription</param>
        public void UnsubscribeToLinkFolderNameChanged(IVenueElementKey hiQnetLinkFolderKey, HiQnetLinkFolderChanged callback)
        {
            if (IsDisposed)
            {
                return;
            }

            if (_linkFolderNameChangedEventSubscribers.ContainsKey(hiQnetLinkFolderKey))
            {
                _linkFolderNameChangedEventSubscribers.RemoveValue(hiQnetLinkFolderKey, callback);
            }
        }

        /// <summary>
        /// Global handlers run first, then callbacks for the folder key, from a copied list.
        /// </summary>
        private void NotifyOfLinkFolderNameChanged(HiQnetLinkFolderChangedMessage message)
        {
            if (IsDisposed)
            {
                return;
            }

            if (LinkFolderNameChanged != null)
            {
                LinkFolderNameChanged(message);
            }

            if (_linkFolderNameChangedEventSubscribers.ContainsKey(message.LinkFolderKey))
            {
                foreach (HiQnetLinkFolderChanged callback in _linkFolderNameChangedEventSubscribers[message.LinkFolderKey].ToList())
                {
                    callback(message);
                }
            }
        }

        #endregion

        #region Shared
        /// <summary>
        /// Route the notificiation to the appropriate function
        /// </summary>
        public void NotifyOfHiQnetLinkChanged(IVenueElementKey linkKey, LinkChangeType type)
        {
            if(IsDisposed)
            {
                return;
            }

            // A new message is built for each call and shared by all handlers, global and keyed,
            // so every handler sees the same instance.
            HiQnetLinkChangedMessage message = new HiQnetLinkChangedMessage(linkKey, type);

            // Each LinkChangeType value maps to exactly one notify method. A new enum value needs
            // a new case here; otherwise it only reaches the failure log and no subscriber hears
            // of it.
            switch (message.Type)
            {
                case LinkChangeType.LinkAdded:
                    NotifyOfLinkAdded(message);
                    break;
                case LinkChangeType.LinkDeleted:
                    NotifyOfLinkDeleted(message);
                    break;
                case LinkChangeType.NameChanged:
                    NotifyOfLinkNameChanged(message);
                    break;
                case LinkChangeType.TypeChanged:
                    NotifyOfLinkTypeChanged(message);
                    break;
                case LinkChangeType.HostChanged:
                    NotifyOfLinkChangedHost(message);
                    break;
                case LinkChangeType.FolderChanged:
                    NotifyOfLinkChangedFolder(message); 
                    break;
                default:
                    // An unknown type is logged and dropped. No event fires and nothing is thrown.
                    TelnetLog.Fail("Unrecognized link change type. Add the appropriate framework.");
                    break;
            }
        }

        /// <summary>
        /// Route the notification to the appropriate function
        /// </summary>
        /// <param name="linkKey">Key for the link that has changed</param>
        /// <param name="affectedHiQnetThingKeys">Keys of the affected HiQnetThings</param>
        /// <param name="type">Type of HiQnet Thing Changed the event that occured</param>
        public void NotifyOfHiQnetLinkHiQnetThingsChanged(IVenueElementKey linkKey, IEnumerable<IVenueElementKey> affectedHiQnetThingKeys, LinkHiQnetThingChangeType type)
        {
            if(IsDisposed)
            {
                return;
            }

            // The affected keys are passed straight to the message. An empty sequence is still
            // delivered as a normal attach or detach.
            HiQnetLinkAttachedHiQnetThingsChangedMessage message = new HiQnetLinkAttachedHiQnetThingsChangedMessage(linkKey, affectedHiQnetThingKeys, type);

            // Only attach and detach are routed. Any other value is logged and dropped.
            switch(message.Type)
            {
                case LinkHiQnetThingChangeType.HiQnetThingAttached:
                    NotifyOfLinkHiQnetThingsAttached(message);    
                    break;
                case LinkHiQnetThingChangeType.HiQnetThingDetached:
                    NotifyOfLinkHiQnetThingsDetached(message);
                    break;
                default:
                    TelnetLog.Fail("Unrecognized link HiQnetThing change type. Add the appropriate framework.");
                    break;
            }            
        }

        /// <summary>
        /// Route the notification to the appropriate function
        /// </summary>
        public void NotifyOfHiQnetLinkVirtualDeviceChanged(IVenueElementKey linkVirtualDeviceKey, LinkVirtualDeviceChangeType type)
        {
            if(IsDisposed)
            {
                return;
            }

            HiQnetLinkVirtualDeviceChangedMessage message = new HiQnetLinkVirtualDeviceChangedMessage(linkVirtualDeviceKey, type);

            // VirtualDeviceDeleted is the only supported change. Every other value falls through
            // to the failure log.
            if (message.Type == LinkVirtualDeviceChangeType.VirtualDeviceDeleted)
            {
                NotifyOfLinkVirtualDeviceDeleted(message);
            }
            else
            {
                TelnetLog.Fail("Unrecognized link virtual device change type. Add the appropriate framework.");
            }
        }

        /// <summary>
        /// Route the notificiation to the appropriate function
        /// </summary>
        public void NotifyOfHiQnetLinkFolderChanged(IVenueElementKey linkFolderKey, LinkFolderChangeType type)
        {
            if (IsDisposed)
            {
                return;
            }

            HiQnetLinkFolderChangedMessage message = new HiQnetLinkFolderChangedMessage(linkFolderKey, type);

            // A folder name change and a folder move arrive through this one method. They are told
            // apart only by the type value.
            switch (message.Type)
            {
                case LinkFolderChangeType.FolderAdded:
                    NotifyOfLinkFolderAdded(message);
                    break;
                case LinkFolderChangeType.FolderDeleted:
                    NotifyOfLinkFolderDeleted(message);
                    break;
                case LinkFolderChangeType.FolderChanged:
                    NotifyOfLinkFolderChangedFolder(message);
                    break;
                case LinkFolderChangeType.NameChanged:
                    NotifyOfLinkFolderNameChanged(message);
                    break;
                default:
                    TelnetLog.Fail("Unrecognized link folder change type. Add the appropriate framework.");
                    break;
            }
        }
        #endregion

        #region Cleanup

        /// <summary>
        /// Disposed the object
        /// </summary>
        public void Dispose()
        {
            // Calling Dispose again does nothing. The flag is read directly here instead of
            // through IsDisposed, so a second Dispose does not log a failure.
            if (!_isDisposed)
            {
                // Clearing runs before the flag is set. RevertToDefault does not check IsDisposed,
                // so the order does not matter to it, but setting the flag first would hide
                // nothing either.
                RevertToDefault();
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Utilty function to clear all the internal state
        /// In general never use this function.  It is append to make the object state the same as default
        /// Should this service be used incorrectly at application shutdown
        /// </summary>
        public void RevertToDefault()
        {
            // Meant for shutdown. Any subscriber still registered here was never unsubscribed by
            // its owner.
            foreach (IDictionary dictionary in _eventSubscriberDictionaries)
            {
                // Moving the enumerator one step tells whether a table is non-empty without
                // counting it. An empty table yields false and is cleared without a log entry.
                if (dictionary.GetEnumerator().MoveNext())
                {
                    TelnetLog.Fail("Subscribers left in clearing event service.");
                }

                // Cleared whether or not a failure was logged, so the service always ends empty of
                // keyed subscribers.
                dictionary.Clear();
            }

            // Global events are only checked, never detached. Handlers attached to the events
            // themselves are not removed by this method.
            foreach (MulticastDelegate multiCastEvent in _linkEvents)
            {
                if (multiCastEvent != null)
                {
                    TelnetLog.Fail("Subscribers left in clearing event service. This is a memory leak.");
                }
            }
        }
        #endregion

    }
}
