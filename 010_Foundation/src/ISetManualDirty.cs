/*
 * Exposes a read-only ManualSetDirtyReason for why something was marked dirty.
 */
namespace Foundation
{
    public interface ISetManualDirty
    {
        ManualSetDirtyReason Reason { get; }
    }
}
