/*
 * Creates window remotes through the composition root and subscribes each one with the grim
 * reaper, whose callback releases it back to the root.
 */
using System;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using PMShell.Interfaces;
using Utilities;

namespace PMShell {
    class PMCommonRemoteFactory : ICommonRemoteFactory {
        private IGrimReaper _grimReaper;

        public PMCommonRemoteFactory(IGrimReaper grimReaper) {
            _grimReaper = grimReaper;
        }

        public IWindowRemote CreateRemote(Func<IWindowViewModel> viewModelFactory, WaysToDisappear preferredWayToClose) {
            // viewModelFactory and preferredWayToClose are passed as named values. The result is
            // null if the resolved object is not an IWindowRemote.
            var newRemote = PMCompositionRoot.Instance.Resolve(typeof(CommonRemote), new Tuple<string, object>("viewModelFactory", viewModelFactory), new Tuple<string, object>("preferredWayToClose", preferredWayToClose)) as IWindowRemote;
            _grimReaper.SubscribeForFuneralInvitation(newRemote, ReleaseDoomedRemote);
            return newRemote;
        }

        private void ReleaseDoomedRemote(object doomedRemote) {
            // Only IWindowRemote objects are released. Anything else is logged as a failure and
            // left alone.
            if (doomedRemote is IWindowRemote)
                PMCompositionRoot.Instance.Release(doomedRemote);
            else TelnetLog.Fail("Tried to release a thing not owned by this factory.");
        }
    }
}
