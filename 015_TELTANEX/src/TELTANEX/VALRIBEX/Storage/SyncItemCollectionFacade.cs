using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The sync queue of the venue's nodes. A request repeated for the same device and kind while
    /// it is still queued is dropped. While the network is up and no prompt is up (Suspended), the
    /// requests are taken off in order: a send has the node write its data to its device, a receive
    /// or a full load has it read the data back, and the node is then online; the node is busy
    /// meanwhile. Other requests (prompts, options, firmware checks) are taken off with no exchange,
    /// since no device kind of this program holds options or firmware. Going off the network or
    /// shutting down clears the queue; after shutdown nothing is queued.
    /// </summary>
    public class SyncItemCollectionFacade : ISyncItemCollection
    {
        private readonly NodeCollection _venueNodes;
        private readonly Action _goOffline;
        private readonly SyncPreferences _syncPrefs;
        private readonly List<SyncItem> _pending = new List<SyncItem>();
        private bool _shutdown;
        private bool _active;
        private bool _suspended;

        public SyncItemCollectionFacade(NodeCollection venueNodes, Action goOffline, SyncPreferences syncPrefs)
        {
            _venueNodes = venueNodes;
            _goOffline = goOffline;
            _syncPrefs = syncPrefs;
        }

        public bool Suspended
        {
            get { return _suspended; }
            set
            {
                _suspended = value;
                TakeOff();
            }
        }

        public uint OtherPopupNeeded { get; set; }

        public void Add(SyncItem item)
        {
            lock (_pending) {
                if (_shutdown || _pending.Exists(p => p.Address == item.Address && p.Request == item.Request)) {
                    return;
                }
                _pending.Add(item);
            }
            TakeOff();
        }

        public void NetworkStateChanged(bool active)
        {
            _active = active;
            if (!active) {
                lock (_pending) {
                    _pending.Clear();
                }
            }
            TakeOff();
        }

        public void Shutdown()
        {
            lock (_pending) {
                _shutdown = true;
                _pending.Clear();
            }
        }

        private void TakeOff()
        {
            while (true) {
                SyncItem item;
                lock (_pending) {
                    if (_suspended || !_active || _pending.Count == 0) {
                        return;
                    }
                    item = _pending[0];
                    _pending.RemoveAt(0);
                }
                var node = _venueNodes.FindByAddress(item.Address) as Node;
                if (node != null) {
                    Exchange(node, item.Request);
                }
            }
        }

        private static void Exchange(Node node, SyncRequestType request)
        {
            bool send = request == SyncRequestType.ForceSend || request == SyncRequestType.ForceSendWithPresets;
            bool receive = request == SyncRequestType.ForceReceive || request == SyncRequestType.ALL;
            if (!send && !receive) {
                return;
            }
            SetBusy(node, true);
            if (send) {
                node.SendData(request == SyncRequestType.ForceSendWithPresets);
            } else {
                node.RequestData();
            }
            node.Online = true;
            SetBusy(node, false);
        }

        private static void SetBusy(Node node, bool busy)
        {
            node.Busy = busy;
            var manager = NodeCollectionManager.Instance;
            if (manager != null) {
                manager.RaiseNodeBusyStatusChanged(node.Address, busy);
            }
        }
    }
}
