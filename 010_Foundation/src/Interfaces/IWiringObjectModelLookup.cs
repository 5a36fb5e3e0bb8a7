/*
 * Contract for a key-to-object registry: add, find and remove by venue key.
 */
namespace Foundation.Interfaces
{
    public interface IWiringObjectModelLookup : IHaveDefaultState, IDependency
    {
        IHaveKey<IVenueElementKey> Find(IVenueElementKey key);
        void Add(IVenueElementKey key, IHaveKey<IVenueElementKey> obj);
        void Remove(IVenueElementKey key);
    }
}
