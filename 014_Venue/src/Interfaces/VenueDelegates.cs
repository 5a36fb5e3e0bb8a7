using Foundation.Interfaces;

namespace Venue
{
    /// <summary>
    /// One condition of a device state table row, tested against the device's node.
    /// </summary>
    public delegate bool NodeCheckDelegate(INode node);
}
