using Foundation.Interfaces;
using PMComponents;

namespace PMShell
{
    /// <summary>
    /// Hands surface objects back to the composition root so the container can release what it
    /// built.
    /// </summary>
    public class PMSurfaceFactory : ISurfaceFactory, IHaveDefaultState, IDependency
    {
        protected readonly IGrimReaper _grimReaper;
        protected readonly ICommonRemoteFactory _remoteFactory;

        public PMSurfaceFactory(IGrimReaper grimReaper, ICommonRemoteFactory remoteFactory)
        {
            _grimReaper = grimReaper;
            _remoteFactory = remoteFactory;
        }

        private void ReleaseDoomedObject(object doomedObject)
        {
            // Marks the object as handled before releasing it, so the reaper does not invoke this
            // callback again for it.
            _grimReaper.MarkAsAlreadyDone(doomedObject, ReleaseDoomedObject);
            PMCompositionRoot.Instance.Release(doomedObject);
        }

        public void Release(IZoomElement zoomControl)
        {
            PMCompositionRoot.Instance.Release(zoomControl);
        }
    }
}
