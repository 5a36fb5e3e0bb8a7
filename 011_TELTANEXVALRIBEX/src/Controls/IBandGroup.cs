/*
 * Describes a channel's equalizer bands as a list of IEqBand, with separate lists for the
 * available, used and reserved bands, a count of available bands, and a compatibility check
 * against another group.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;

    /// <summary>
    /// The equalizer bands of one channel.
    /// </summary>
    public interface IBandGroup : IList<IEqBand>
    {
        List<IEqBand> AvailableBands { get; }
        List<IEqBand> UsedBands { get; }
        List<IEqBand> ReservedBands { get; }
        int NumberOfBandsAvailable { get; }
        bool IsCompatibleWith(IBandGroup other);
    }
}
