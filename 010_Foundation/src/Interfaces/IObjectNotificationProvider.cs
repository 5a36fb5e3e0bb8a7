using System.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Provides methods to accomplish the following:
    /// Provide mechanism for components to subscribe; for a delegate to be registered against an object which is going to be disposed
    /// Provide mechanism for components to subscribe; for a delegate to be registered against an object which is disposed
    /// Help Foundation to execute subscribers right at the time the object is being disposed, and from the same thread
    /// </summary>
    public interface IObjectNotificationProvider : IDependency
    {

        /// <summary>
        /// Called by the object itself while disposing and after disposal, so that subscribers run
        /// on its thread.
        /// </summary>
        void ObjectDisposing(ISVObject obj);
        void ObjectDisposed(ISVObject obj);

        /// <summary>
        /// Subscriptions are keyed by the object's network address; remove them with the same
        /// address and handler.
        /// </summary>
        void SubscribeForObjectDisposingNotification (Utilities.IQNetAddress objAddress, HandleObjectDisposing handler);
        void SubscribeForObjectDisposedNotification (Utilities.IQNetAddress objAddress, HandleObjectDisposed handler);
        void UnubscribeFromObjectDisposingNotification (Utilities.IQNetAddress objAddress, HandleObjectDisposing handler);
        void UnubscribeFromObjectDisposedNotification (Utilities.IQNetAddress objAddress, HandleObjectDisposed handler);
    }
}
