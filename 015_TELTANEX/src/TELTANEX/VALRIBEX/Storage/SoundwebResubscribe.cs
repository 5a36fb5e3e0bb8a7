using System.Collections.Generic;
using System.Threading;
using TELTANEX.VALRIBEX.Networking;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Subscribes again to a Soundweb device's virtual devices after its subscriptions were
    /// dropped, a moment later so that the device has handled the unsubscription first. A
    /// resubscription still waiting is dropped when the node is unsubscribed again.
    /// </summary>
    public static class SoundwebResubscribe
    {
        private const int DelayMilliseconds = 1000;
        private static readonly Dictionary<Node, Timer> _pending = new Dictionary<Node, Timer>();

        public static void Resubscribe(DiscoveryManager discoveryManager, Node node)
        {
            if (discoveryManager == null || node == null)
            {
                return;
            }
            StopResubscribe(node);
            lock (_pending)
            {
                _pending[node] = new Timer(state =>
                {
                    StopResubscribe(node);
                    var manager = NodeCollectionManager.Instance;
                    var messaging = discoveryManager.NetMessaging;
                    if (manager != null && messaging != null && !node.IsDisposed)
                    {
                        manager.SendSubscribeAllToVDs(node, messaging);
                    }
                }, null, DelayMilliseconds, Timeout.Infinite);
            }
        }

        public static void StopResubscribe(Node node)
        {
            if (node == null)
            {
                return;
            }
            lock (_pending)
            {
                Timer timer;
                if (_pending.TryGetValue(node, out timer))
                {
                    timer.Dispose();
                    _pending.Remove(node);
                }
            }
        }
    }
}
