/*
 * Creates surface view models, zoom elements and building canvases by resolving them from the
 * composition root with one named constructor argument. Each object built through the private
 * generic helper is subscribed to the reaper. The reaper's callback marks that subscription done
 * and then releases the object to the container. The public Release overloads go straight to the
 * container instead. Several interface members are not served here and throw
 * NotSupportedException.
 */
using System;
using Foundation.Interfaces;
using PMComponents;

namespace PMShell
{
    public class PMSurfaceFactory : ISurfaceFactory, IHaveDefaultState, IDependency
    {
        protected readonly IGrimReaper _grimReaper;
        protected readonly ICommonRemoteFactory _remoteFactory;

        /// <summary>
        /// The reaper must not be null, since every successful Create subscribes with it.
        /// </summary>
        public PMSurfaceFactory(IGrimReaper grimReaper, ICommonRemoteFactory remoteFactory)
        {
            _grimReaper = grimReaper;
            _remoteFactory = remoteFactory;
        }

        private T Create<T>(Type type, string name, object argument)
        {
            // Resolve receives a single name/argument tuple whose name must match a constructor
            // parameter of what is bound to the type. The direct cast throws InvalidCastException
            // if the result is not a T.
            var result = (T)PMCompositionRoot.Instance.Resolve(type, Tuple.Create(name, argument));
            // The container built it, so the container releases it when the reaper comes.
            _grimReaper.SubscribeForFuneralInvitation(result, ReleaseDoomedObject);
            return result;
        }

        public IWindowViewModel Create(IWireSurfaceScreenKey key)
        {
            // A wire-surface key resolves the wire-surface view model, which the helper's cast
            // requires to also implement IWindowViewModel.
            return Create<IWindowViewModel>(typeof(IWireSurfaceViewModel), "key", key);
        }

        public IWindowViewModel CreateScreenAssociatedWithDevice(IDeviceAndEnumKey key)
        {
            // A device-and-enum key resolves whatever is bound to IWindowViewModel itself, passed
            // as the "key" argument.
            return Create<IWindowViewModel>(typeof(IWindowViewModel), "key", key);
        }

        public IBuildingCanvasViewModel CreateBuildingCanvas(IBuildingMultiKey buildingKey)
        {
            // Each call resolves a new canvas through the container, unlike
            // FindOrCreateBuildingCanvas, which is not served here.
            return Create<IBuildingCanvasViewModel>(typeof(IBuildingCanvasViewModel), "buildingKey", buildingKey);
        }

        public IZoomElement Create(IZoomSupport surface)
        {
            return Create<IZoomElement>(typeof(IZoomElement), "surface", surface);
        }

        // Nothing in the program asks this factory for these.
        public ISimpleObject Create(IResizableModel model, ISurface parent) { throw new NotSupportedException(); }
        public ISearchElement Create(ISearch surface) { throw new NotSupportedException(); }
        public IResourceMeterViewModel Create(IResourceMeterSupport surface) { throw new NotSupportedException(); }
        public IDanteMeterViewModel Create(IDanteMeterSupport surface) { throw new NotSupportedException(); }
        public IAVBMeterViewModel Create(IAVBMeterSupport surface) { throw new NotSupportedException(); }
        public IBrowser Create(IBrowser surface) { throw new NotSupportedException(); }
        public IBuildingCanvasEditor Create(IBuildingCanvasViewModel surface) { throw new NotSupportedException(); }
        public IBuildingCanvasViewModel FindOrCreateBuildingCanvas(IBuildingMultiKey buildingKey) { throw new NotSupportedException(); }

        private void ReleaseDoomedObject(object doomedObject)
        {
            // The reaper is told this callback has run for the object before the container release
            // happens.
            _grimReaper.MarkAsAlreadyDone(doomedObject, ReleaseDoomedObject);
            PMCompositionRoot.Instance.Release(doomedObject);
        }

        /// <summary>
        /// Direct Release calls go to the container only and do not tell the reaper, unlike
        /// ReleaseDoomedObject.
        /// </summary>
        public void Release(IZoomElement zoomControl)
        {
            PMCompositionRoot.Instance.Release(zoomControl);
        }

        public void Release(IWindowViewModel instance) { PMCompositionRoot.Instance.Release(instance); }
        public void Release(ISimpleObject viewModel) { PMCompositionRoot.Instance.Release(viewModel); }
        public void Release(ISearchElement surface) { PMCompositionRoot.Instance.Release(surface); }
        public void Release(IResourceMeterViewModel resourceMeterViewModel) { PMCompositionRoot.Instance.Release(resourceMeterViewModel); }
        public void Release(IPresetLoad surface) { PMCompositionRoot.Instance.Release(surface); }
        public void Release(IDanteMeterViewModel danteMeterViewModel) { PMCompositionRoot.Instance.Release(danteMeterViewModel); }
        public void Release(IAVBMeterViewModel avbMeterViewModel) { PMCompositionRoot.Instance.Release(avbMeterViewModel); }
        public void Release(IBrowser BrowserBarViewModel) { PMCompositionRoot.Instance.Release(BrowserBarViewModel); }
        public void Release(IBuildingCanvasEditor buildingCanvasEditor) { PMCompositionRoot.Instance.Release(buildingCanvasEditor); }

        public void RevertToDefault()
        {
        }
    }
}
