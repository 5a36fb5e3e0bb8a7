/*
 * Exposes read-only integer counts of a venue's amplifiers and speakers.
 */
namespace Foundation.Interfaces
{
    public interface IHaveSpeakerAndAmplifierCount
    {
        int VenueAmplifierCount { get; }
        int VenueSpeakerCount { get; }
    }
}
