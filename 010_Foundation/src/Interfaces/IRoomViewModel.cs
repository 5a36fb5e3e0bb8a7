/*
 * Venue object view model whose Model is a node collection.
 */
namespace Foundation.Interfaces
{
    public interface IRoomViewModel : IVenueObject
    {
        INodeCollection Model { get; }
    }
}
