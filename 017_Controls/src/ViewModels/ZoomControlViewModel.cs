/*
 * Gives a zoom control the zoom-capable surface of the active document and pins the docking pane
 * that hosts its view in place. The surface passed in is asserted non-null, but each
 * WorkspaceChangedMessage replaces it with the active document cast to IZoomSupport, which may be
 * null. IsEnabled follows that result.
 */
using System;
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;

namespace Controls.ViewModels
{
    public class ZoomControlViewModel : ViewAware, 
        IZoomElement,
        IHandle<WorkspaceChangedMessage>
    {
        protected IZoomSupport _surface;
        protected readonly IEventAggregator _events;
        protected readonly IActiveDocumentTracker _activeDocumentTracker;

        public ZoomControlViewModel(IActiveDocumentTracker activeDocumentTracker, IEventAggregator events, IZoomSupport surface)
        {
            _activeDocumentTracker = activeDocumentTracker;
            _events = events;
            _events.Subscribe(this);
            TelnetLog.Assert(surface != null);
            _surface = surface;
        }

        /// <summary>
        /// Once the view is loaded, walks up its visual tree to the enclosing Infragistics
        /// ContentPane and locks it: no closing, docking, floating or pinning changes, kept pinned
        /// and visible, with the close, pin and window-position controls hidden. A view with no
        /// such parent is left alone.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            var viewAsDependencyObject = view as System.Windows.DependencyObject;

            var parent = viewAsDependencyObject.VisualTree().TryFindParent<ContentPane>();

            if (parent != null)
            {
                //We don't want someone to be able to close this window
                parent.AllowClose = false;
                parent.AllowInDocumentHost = false;
                parent.AllowFloatingOnly = false;
                parent.AllowDockingInTabGroup = false;
                parent.AllowDocking = false;
                parent.AllowPinning = false;
                parent.Visibility = System.Windows.Visibility.Visible;
                parent.IsPinned = true;
                parent.CloseButtonVisibility = System.Windows.Visibility.Hidden;
                parent.PinButtonVisibility = System.Windows.Visibility.Hidden;
                parent.WindowPositionMenuVisibility = System.Windows.Visibility.Hidden;
            }
        }

        public IZoomSupport Surface { get { return _surface; } }

        public bool IsEnabled { get { return _surface != null; } }

        /// <summary>
        /// The message contents are not used; the tracker's active document decides the surface,
        /// and both Surface and IsEnabled are re-announced to bindings.
        /// </summary>
        public void Handle(WorkspaceChangedMessage message)
        {
            _surface = _activeDocumentTracker.ActiveDocument as IZoomSupport;
            NotifyOfPropertyChange(() => Surface);
            NotifyOfPropertyChange(() => IsEnabled);
        }
    }
}
