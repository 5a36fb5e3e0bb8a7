using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public partial interface IDiscoveryManager
    {
        IEnumerable<IDetectedNode> OnlineNodeList { get; }
        IIQMessaging NetMessaging { get; }

        /// <summary>
        /// The online node at the address, or null when none is there.
        /// </summary>
        IDetectedNode GetOnlineNode(ushort nodeAddress);
        void SubscribeToDevice(IDetectedNode node, bool subscribe);

        event NodeOnlineOfflineHandler NodeOnline;
        event NodeOnlineOfflineHandler NodeOffline;
    }
}
