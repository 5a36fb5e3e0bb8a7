using System.Collections.Generic;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// A device on a channel panel together with the channels of it the panel shows.
    /// </summary>
    public class PanelNodeChannel : PanelNode
    {
        public PanelNodeChannel(IVenueElementKey key, List<Channel> channels)
            : base(key)
        {
            Channels = channels ?? new List<Channel>();
        }

        public List<Channel> Channels { get; private set; }

        /// <summary>
        /// The network address of the device, looked up by its key.
        /// </summary>
        public ushort Address
        {
            get { return ServiceLocator.Instance.GetService<INodeAggregator>().GetNodeByKey(Key).Address; }
        }
    }
}
