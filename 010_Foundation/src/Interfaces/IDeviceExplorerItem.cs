/*
 * Declares a device explorer tree item that is disposable, comparable, draggable and usable in
 * collection views. It handles session-changed and application-preference messages, raises its own
 * session-changed event, and can populate link items or repopulate itself.
 */
using System;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Contract for DeviceExplorerItem.
    /// </summary>
    public interface IDeviceExplorerItem : IDisposable, 
                                           IHandle<ISessionChangedMessage>, 
                                           IHaveSessionChangedEvent,
                                           IHandle<ApplicationPreferencesEvent>,
                                           ITreeViewItem,
                                           ICollectionViewSupport,
                                           IComparable,
                                           IDragSource
    {
        void PopulateLinkItems();
        void Repopulate();
    }
}
