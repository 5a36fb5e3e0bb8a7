/*
 * Stoppable application dependency that handles selection and session-change events and is told
 * when room channels change.
 */
using System;
using Caliburn.Micro;
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface IAssociatedAmplifier : IApplicationDependency, IDisposable, IHandle<SelectionEvent>, IHandle<ISessionChangedMessage>
    {
        void RoomChannelsChanged();
    }
}
