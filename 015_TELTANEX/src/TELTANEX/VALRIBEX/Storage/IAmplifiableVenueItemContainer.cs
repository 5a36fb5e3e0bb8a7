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
    }
}
