/*
 * Declares nothing beyond IHaveKey, keyed by an IVenueElementKey.
 */
namespace Foundation.Interfaces
{
    public interface IWiringObjectBase : IHaveKey<IVenueElementKey>
    {
    }
}
