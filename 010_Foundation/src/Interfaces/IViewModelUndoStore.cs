/*
 * Holds view models by venue element key, to add, fetch or remove them.
 */
namespace Foundation.Interfaces
{
    public interface IViewModelUndoStore
    {
        void Add(IVenueElementKey key, object viewModel);

        void Remove(IVenueElementKey key);

        object Get(IVenueElementKey key);
    }
}
