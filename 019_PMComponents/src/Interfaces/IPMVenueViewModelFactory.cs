/*
 * Venue view model factory contract extended with CreateAdler, which builds a collection view
 * model from a node collection and a surface.
 */
using Foundation.Interfaces;

namespace PMComponents.Interfaces
{
    public interface IPMVenueViewModelFactory : IVenueViewModelFactory
    {
        ICollectionViewModel CreateAdler(INodeCollection model, ISurface parent);
    }
}
