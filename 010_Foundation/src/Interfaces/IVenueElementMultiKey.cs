/*
 * Venue element multi-key that adds no members beyond IMultiKey.
 */
namespace Foundation.Interfaces
{
    public interface IVenueElementMultiKey : IMultiKey
    {
    }
}
