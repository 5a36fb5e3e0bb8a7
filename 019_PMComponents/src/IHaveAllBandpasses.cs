using System.Collections.Generic;
using TELTANEX.VALRIBEX.Storage;

namespace PMComponents
{
    /// <summary>
    /// A venue that hands out the bandpasses of all its containers, for muting and soloing.
    /// </summary>
    public interface IHaveAllBandpasses
    {
        IEnumerable<IBandpass> GetAllBandpasses();

        /// <summary>
        /// Only the bandpasses that are associated with an amplifier channel.
        /// </summary>
        IEnumerable<IBandpass> GetAllAssociatedBandpasses();
    }
}
