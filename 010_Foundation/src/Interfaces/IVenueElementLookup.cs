using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Finds a venue element by its key; null when there is none.
    /// </summary>
    public interface IVenueElementLookup
    {
        IVenueItem Find(IVenueElementKey key);
    }

    /// <summary>
    /// Every element of the venue, by key.
    /// </summary>
    public interface IVenueElementCollection : IDictionary<IVenueElementKey, IVenueItem>, IVenueElementLookup
    {
    }
}
