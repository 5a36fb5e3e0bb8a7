/*
 * Disposable driver for going online. A synchronization session begins with a request reporter and
 * a device categorizer, the driver raises TaskCompleted, and the session ends with an optional
 * cancel.
 */
using System;
using Foundation;
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface IGoOnlineDriver : IDisposable
    {
        bool IsOnline { get; }
        void BeginSynchronizationSession(IControlSynchronizationSession requestReporter, ICategorizeDevicesBySynchronizationNeeds emptyDeviceCategorizer);
        event EventHandler<GoOnlineArgs> TaskCompleted;
        void EndSynchronizationSession(bool cancel);
    }
}
