/*
 * A disposable dependency that looks up a tracked subconfiguration by venue element key and lists
 * the keys of compatible subconfigurations.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface ISubconfigurationTracker : IHaveDefaultState, IDependency, IDisposable
    {
        ISubConfiguration FindSubconfiguration(IVenueElementKey subconfigKey);
        IEnumerable<ISubConfiguration> TrackedSubconfigurations { get; }
        List<IVenueElementKey> FindCompatibleSubconfigurations(IVenueElementKey subconfigKey);
    }
}
