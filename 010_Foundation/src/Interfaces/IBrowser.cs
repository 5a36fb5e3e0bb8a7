/*
 * Caliburn.Micro browser that holds a collection of screens and an active kiosk view, and handles
 * session-change and mode-change messages.
 */
using System;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IBrowser: IDisposable, IHandle<ISessionChangedMessage>, IHandleModeChanged<IModeChangedMessage>
    {
        IObservableCollection<IScreen> Screens { get; set; }
        IKioskView ActiveScreen { get; set; }
    }
}
