/*
 * Stores venue items in a dictionary by element key; Find returns the matching item, or null
 * rather than throwing when the key is absent.
 */
using System.Collections.Generic;
using Foundation.Interfaces;

namespace Venue.Models
{
    /// <summary>
    /// Container for venue elements
    /// </summary>
    public class VenueElementCollection : Dictionary<IVenueElementKey, IVenueItem>, IVenueElementCollection
    {
        public IVenueItem Find(IVenueElementKey key)
        {
            IVenueItem item = null;
            if (TryGetValue(key, out item))
            {
                return item;
            }

            return null;
        }
    }
}
