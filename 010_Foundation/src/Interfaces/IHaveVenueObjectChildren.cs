/*
 * Extends IVenueObject so that a venue object can enumerate its child venue objects as a read-only
 * sequence.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IHaveVenueObjectChildren : IVenueObject
    {
        IEnumerable<IVenueObject> VenueObjectChildren { get; }
    }
}
