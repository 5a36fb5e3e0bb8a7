
/*
 * Creates resizable simple models by type and grid size. It adds them under an optional parent
 * key, and finds or removes them by key.
 */
namespace Foundation.Interfaces
{
    public interface ISupportSimpleModels
    {
        IResizableModel Create(SimpleObjects type, int gridSize);
        void Add(IResizableModel model, IVenueElementKey parentKey = null);
        void Remove(IVenueElementKey key);
        IResizableModel FindSimpleObject(IVenueElementKey key);
    }
}
