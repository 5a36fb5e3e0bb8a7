/*
 * Sorts devices, identified by ushort values, into loading, config, syncing, ok and missing lists,
 * and reports whether these categories are populated.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface ICategorizeDevicesBySynchronizationNeeds
    {
        bool DeviceCategoriesArePopulated();
        List<ushort> NeedsLoading { get; }
        List<ushort> NeedsConfig { get; }
        List<ushort> NeedsSyncing { get; }
        List<ushort> Ok { get; }
        List<ushort> Missing { get; }
    }
}
