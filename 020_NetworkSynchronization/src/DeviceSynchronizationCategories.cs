using System.Collections.Generic;
using System.Linq;
using Foundation.Interfaces;

namespace NetworkSynchronization
{
    /// <summary>
    /// The venue's device addresses sorted by the synchronization they need, as a go-online session
    /// finds it; one per session, handed to it empty.
    /// </summary>
    public class DeviceSynchronizationCategories : ICategorizeDevicesBySynchronizationNeeds
    {
        public DeviceSynchronizationCategories()
        {
            NeedsLoading = new List<ushort>();
            NeedsConfig = new List<ushort>();
            NeedsSyncing = new List<ushort>();
            Ok = new List<ushort>();
            Missing = new List<ushort>();
        }

        public List<ushort> NeedsLoading { get; private set; }
        public List<ushort> NeedsConfig { get; private set; }
        public List<ushort> NeedsSyncing { get; private set; }
        public List<ushort> Ok { get; private set; }
        public List<ushort> Missing { get; private set; }

        /// <summary>
        /// True once any device is sorted into a category.
        /// </summary>
        public bool DeviceCategoriesArePopulated()
        {
            return new[] { NeedsLoading, NeedsConfig, NeedsSyncing, Ok, Missing }.Any(list => list.Count > 0);
        }
    }
}
