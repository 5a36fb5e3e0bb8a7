using System.Threading;
using Foundation.Interfaces;

namespace NetworkSynchronization
{
    /// <summary>
    /// The two signals of going online: sync initialization (the devices are sorted by what they
    /// need) and device sync completion (the session has ended). Both are manual-reset, so a
    /// wait after the signal returns at once until the next reset.
    /// </summary>
    public class PMNetworkSyncEvents : IPMNetworkSyncEvents
    {
        readonly ManualResetEvent _syncInitialization = new ManualResetEvent(false);
        readonly ManualResetEvent _deviceSyncCompletion = new ManualResetEvent(false);

        public bool IsAutoMatchDone { get; set; }

        public bool WaitForSyncInitialization()
        {
            return _syncInitialization.WaitOne();
        }

        public bool SetSyncInitializationEvent()
        {
            return _syncInitialization.Set();
        }

        public bool ResetSyncInitializationEvent()
        {
            return _syncInitialization.Reset();
        }

        public bool WaitForDeviceSyncCompletion()
        {
            return _deviceSyncCompletion.WaitOne();
        }

        public bool SetDeviceSyncCompletionEvent()
        {
            return _deviceSyncCompletion.Set();
        }

        public bool ResetDeviceSyncCompletionEvent()
        {
            return _deviceSyncCompletion.Reset();
        }
    }
}
