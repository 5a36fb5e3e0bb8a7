using System;
using Foundation.Interfaces;

namespace NetworkSynchronization
{
    /// <summary>
    /// One go-online session: it runs the per-device sync check (GetDeviceSyncInfo), which sorts
    /// the venue's devices into the categorizer's lists, and ends when that check ends, taking
    /// over its results. Sync initialization is signalled once the devices are sorted; when the
    /// session ends in any way both signals are set, so nobody waits on a session that is over. The latest session is kept in Instance.
    /// </summary>
    public class PMGoOnlineMain : ThreadedAction
    {
        readonly GetDeviceSyncInfo _deviceSyncInfo;
        readonly IPMNetworkSyncEvents _networkSyncEvents;
        bool _started;

        public static PMGoOnlineMain Instance { get; set; }

        public PMGoOnlineMain(PMGoOnlineMainParms parms)
        {
            if (parms == null)
            {
                throw new ArgumentNullException("PMGoOnlineMain constructor");
            }
            _deviceSyncInfo = new GetDeviceSyncInfo(parms.discoveryManager, parms.nodeAggregator, parms.messaging, parms.deviceCategorizer);
            _networkSyncEvents = parms.NetworkSyncEvents;
            TaskCompleted += (sender, e) => Signal(events => events.SetSyncInitializationEvent() & events.SetDeviceSyncCompletionEvent());
            Instance = this;
        }

        protected override bool DoUnitOfWork()
        {
            if (!_started)
            {
                _started = true;
                _deviceSyncInfo.Initialize();
                _deviceSyncInfo.Start();
            }

            if (!_deviceSyncInfo.Wait(0))
            {
                return true;
            }

            lock (_results)
            {
                _results.AddRange(_deviceSyncInfo.Result);
            }
            Signal(events => events.SetSyncInitializationEvent());
            return false;
        }

        void Signal(Func<IPMNetworkSyncEvents, bool> signal)
        {
            if (_networkSyncEvents != null)
            {
                signal(_networkSyncEvents);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _deviceSyncInfo.Dispose();
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
