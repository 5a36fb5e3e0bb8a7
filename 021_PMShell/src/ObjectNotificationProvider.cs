/*
 * Keeps, per object address, one combined delegate for the disposing notification and one for the
 * disposed notification, and calls it when an object reports that stage. Subscribing combines a
 * handler into the stored delegate and unsubscribing removes it. Both go through Change, which
 * holds the dictionary's lock while it reads and replaces the entry. Get reads under the same
 * lock, and the handler runs after the lock is released.
 */
namespace PMShell
{
    using System;
    using System.Collections.Generic;
    using Foundation;
    using Foundation.Interfaces;
    using Utilities;

    /// <summary>
    /// Tells whoever subscribed to an object's address that the object is being, or has been,
    /// disposed.
    /// </summary>
    public class ObjectNotificationProvider : IObjectNotificationProvider
    {
        /// <summary>
        /// Each address maps to the combined delegate of its subscribers, and an address with no
        /// subscribers left has no entry.
        /// </summary>
        private readonly Dictionary<IQNetAddress, HandleObjectDisposing> _disposing = new Dictionary<IQNetAddress, HandleObjectDisposing>();
        private readonly Dictionary<IQNetAddress, HandleObjectDisposed> _disposed = new Dictionary<IQNetAddress, HandleObjectDisposed>();

        public void ObjectDisposing(ISVObject obj)
        {
            // Delegates are immutable, so a later subscribe or unsubscribe does not change the
            // instance fetched here. Running it outside the lock keeps a slow handler from holding
            // up other threads.
            var handler = Get(_disposing, obj.IQAddress);
            if (handler != null)
            {
                handler(obj.IQAddress);
            }
        }

        public void ObjectDisposed(ISVObject obj)
        {
            var handler = Get(_disposed, obj.IQAddress);
            if (handler != null)
            {
                handler(obj.IQAddress);
            }
        }

        public void SubscribeForObjectDisposingNotification(IQNetAddress objAddress, HandleObjectDisposing handler)
        {
            // Combining a handler with a null existing delegate gives the handler itself, so the
            // first subscription creates the entry.
            Change(_disposing, objAddress, existing => (HandleObjectDisposing)Delegate.Combine(existing, handler));
        }

        public void SubscribeForObjectDisposedNotification(IQNetAddress objAddress, HandleObjectDisposed handler)
        {
            Change(_disposed, objAddress, existing => (HandleObjectDisposed)Delegate.Combine(existing, handler));
        }

        public void UnubscribeFromObjectDisposingNotification(IQNetAddress objAddress, HandleObjectDisposing handler)
        {
            // Delegate.Remove takes out the last matching occurrence of the handler. Removing the
            // only one yields null, and Change then deletes the entry.
            Change(_disposing, objAddress, existing => (HandleObjectDisposing)Delegate.Remove(existing, handler));
        }

        public void UnubscribeFromObjectDisposedNotification(IQNetAddress objAddress, HandleObjectDisposed handler)
        {
            Change(_disposed, objAddress, existing => (HandleObjectDisposed)Delegate.Remove(existing, handler));
        }

        private static T Get<T>(Dictionary<IQNetAddress, T> handlers, IQNetAddress address) where T : class
        {
            lock (handlers)
            {
                T handler;
                // A null address returns no handler and never reaches TryGetValue, which throws on
                // a null key.
                return address != null && handlers.TryGetValue(address, out handler) ? handler : null;
            }
        }

        private static void Change<T>(Dictionary<IQNetAddress, T> handlers, IQNetAddress address, Func<T, T> change) where T : class
        {
            lock (handlers)
            {
                T existing;
                // When there is no entry, existing stays null. The address must not be null here,
                // because Dictionary rejects null keys.
                handlers.TryGetValue(address, out existing);
                var changed = change(existing);
                if (changed == null)
                {
                    handlers.Remove(address);
                }
                else
                {
                    handlers[address] = changed;
                }
            }
        }
    }
}
