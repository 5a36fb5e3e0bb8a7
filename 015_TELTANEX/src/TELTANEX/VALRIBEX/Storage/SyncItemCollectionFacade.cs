using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The sync queue of the venue's nodes. A request repeated for the same device and kind while
    /// it is still queued is dropped. Going off the network or shutting down clears the queue; after
    /// shutdown nothing is queued. The devices on the network are not rebuilt, so queued requests
    /// stay pending: nothing takes them off to send or receive tables.
    /// </summary>
    public class SyncItemCollectionFacade : ISyncItemCollection
    {
        private readonly NodeCollection _venueNodes;
        private readonly Action _goOffline;
        private readonly SyncPreferences _syncPrefs;
        private readonly List<SyncItem> _pending = new List<SyncItem>();
        private bool _shutdown;

        public SyncItemCollectionFacade(NodeCollection venueNodes, Action goOffline, SyncPreferences syncPrefs)
        {
            _venueNodes = venueNodes;
            _goOffline = goOffline;
            _syncPrefs = syncPrefs;
        }

        public bool Suspended { get; set; }

        public uint OtherPopupNeeded { get; set; }

        public void Add(SyncItem item)
        {
            lock (_pending) {
                if (_shutdown || _pending.Exists(p => p.Address == item.Address && p.Request == item.Request)) {
                    return;
                }
                _pending.Add(item);
            }
        }

        public void NetworkStateChanged(bool active)
        {
            if (!active) {
                lock (_pending) {
                    _pending.Clear();
                }
            }
        }

        public void Shutdown()
        {
            lock (_pending) {
                _shutdown = true;
                _pending.Clear();
            }
        }
    }
}
