using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A speaker container that racks of amplifiers can be made for, after its rack templates.
    /// </summary>
    public interface IAmplifiableVenueItemContainer : IHaveICircuits
    {
        IRackTemplate RackTemplate { get; }
        IRackTemplate SubTemplate { get; }
        bool HasUnassociatedBandpass { get; }
        bool CanBeAmplified { get; }
        bool CanBeGenericAmplified { get; }
        SubwooferModes SubMode { get; }
        LowFrequencyModes LowFrequencyMode { get; }
        SmallboxModes SmallboxMode { get; }
        VTX_V20Modes VTX_V20Mode { get; }
    }
}
