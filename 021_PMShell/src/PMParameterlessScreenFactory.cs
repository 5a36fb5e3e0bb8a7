/*
 * Creates a fixed set of shell view models, one method per type, through a shared generic helper.
 * Each one is resolved from the composition root and subscribed with the grim reaper, whose
 * callback releases the object back to the root.
 */
using Caliburn.Micro;
using Foundation.Interfaces;

namespace PMShell
{
    public class PMParameterlessScreenFactory : IParameterlessScreenFactory
    {
        private IGrimReaper _grimReaper;

        public PMParameterlessScreenFactory(IGrimReaper grimReaper)
        {
            _grimReaper = grimReaper;
        }

        private T CreateViewModel<T>() {
            var newT = (T)PMCompositionRoot.Instance.Resolve(typeof(T), true);
            _grimReaper.SubscribeForFuneralInvitation(newT, ReleaseDoomedObject);
            return newT;
        }

        private void ReleaseDoomedObject(object doomedRemote) {
            PMCompositionRoot.Instance.Release(doomedRemote);
        }

        public IPropertiesGrid CreatePropertiesGrid() {
            return CreateViewModel<IPropertiesGrid>();
        }

        public INavigationElement CreateNavigationElement() {
            return CreateViewModel<INavigationElement>();
        }

        public ICompilerReport CreateCompilerReport() {
            return CreateViewModel<ICompilerReport>();
        }

        public IExplorer CreateExplorer() {
            return CreateViewModel<IExplorer>();
        }

        /// <summary>
        /// Resolves the PM-specific venue view model and returns it as IWindowViewModel, the type
        /// this method declares.
        /// </summary>
        public IWindowViewModel CreateVenue() {
            return CreateViewModel<IPMVenueViewModel>();
        }

        public IAccessControlGridViewModel CreateAccessControlViewModel() {
            return CreateViewModel<IAccessControlGridViewModel>();
        }
    }
}
