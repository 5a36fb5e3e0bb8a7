/*
 * Declares a disposable session holding ushort queues for load, send, receive and receive-config
 * requests, a queue of submitted request results, and a method that returns a wait-on-sync-dialog
 * result.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IControlSynchronizationSession : IDisposable
    {
        WaitOnSyncDialogResult WaitOnSyncDialog();
        Queue<ushort> LoadRequest { get; }
        Queue<ushort> SendRequest { get; }
        Queue<ushort> ReceiveRequest { get; }
        Queue<ushort> ReceiveConfigRequest { get; }
        Queue<IRequestResult> RequestSubmitted { get; }
    }
}
