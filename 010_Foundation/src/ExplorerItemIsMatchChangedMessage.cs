using Foundation.Interfaces;

namespace Foundation
{
    /// <summary>
    /// A venue device was matched to, or unmatched from, a device on the network.
    /// </summary>
    public class ExplorerItemIsMatchChangedMessage
    {
        public INode Node { get; set; }
        public bool IsChanged { get; set; }
    }
}
