namespace Foundation.Interfaces
{
    /// <summary>
    /// A London node that may carry a BLU-Link sync module.
    /// </summary>
    public interface IX4Node : ISoundwebLondonNode
    {
        /// <summary>
        /// Gets or sets a value indicating whether or not
        /// this node has a BLU-Link sync module.
        /// </summary>
        BLULinkSync BLULinkSync { get; set; }

        /// <summary>
        /// Gets the priority level of this BLU-node,
        /// based on sync-module and whether or not
        /// its in the venue.
        /// </summary>
        int BLULinkPriority { get; }
    }
}
