/*
 * Capsule view model that also holds an observable collection of sub view models.
 */
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface ICapsuleViewModelWithChildren : ICapsuleViewModel
    {
        IObservableCollection<ICapsuleViewModel> SubViewModels { get; }
    }
}
