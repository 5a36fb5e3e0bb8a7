/*
 * Explorer item with a slot and associated node key that can refresh its display name.
 */
namespace Foundation.Interfaces
{
    public interface IAvbSignalExplorerItem
    {
        ushort Slot { get; }
        IVenueElementKey AssociatedNodeKey { get; }
        void NotifyDisplayName();
    }
}
