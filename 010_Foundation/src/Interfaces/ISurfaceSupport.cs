
/*
 * Generic add and remove of view models, with CreateAndAdd building one from a model; autoSelect
 * and updateModel default to true.
 */
namespace Foundation.Interfaces
{
    public interface ISurfaceSupport<TModel, TViewModel>
    {
        TViewModel CreateAndAdd(TModel model, bool autoSelect = true);
        void Add(TViewModel viewModel, bool updateModel = true);
        void Remove(TViewModel viewModel);
    }
}
