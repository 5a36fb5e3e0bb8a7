/*
 * Exposes a read-only VenueData instance from each implementer.
 */
namespace Foundation.Interfaces
{
    public interface IHaveVenueData
    {
        VenueData VenueData { get; }
    }
}
