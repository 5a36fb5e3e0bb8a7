/*
 * Resolves view models of any type from the composition root and registers ReleaseViewModel with
 * the grim reaper for each one.
 */
using Foundation.Interfaces;

namespace PMShell {
    class PMGenericViewModelFactory: IGenericViewModelFactory {
        private IGrimReaper _reaper;

        public PMGenericViewModelFactory(IGrimReaper reaper) {
            _reaper = reaper;
        }

        public T CreateViewModel<T>() {
            var newT = (T)PMCompositionRoot.Instance.Resolve(typeof(T), true);
            _reaper.SubscribeForFuneralInvitation(newT, ReleaseViewModel);
            return newT;
        }

        public void ReleaseViewModel(object viewModel) {
            // Whether called directly or as the reaper callback, it first marks the object done
            // with the reaper under the same callback, then releases it.
            _reaper.MarkAsAlreadyDone(viewModel, ReleaseViewModel);
            PMCompositionRoot.Instance.Release(viewModel);
        }
    }
}
