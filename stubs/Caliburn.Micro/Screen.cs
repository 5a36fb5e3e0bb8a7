// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// view models that know their views, and screens with a lifecycle (initialize, activate, deactivate, close).
// Nothing here touches WPF types; the WPF part (ViewModelBinder) reports loaded views and closes views.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Caliburn.Micro
{
    public interface IHaveDisplayName
    {
        string DisplayName { get; set; }
    }

    public class ActivationEventArgs : EventArgs
    {
    }

    public class DeactivationEventArgs : EventArgs
    {
        public bool WasClosed { get; set; }
    }

    public interface IActivate
    {
        bool IsActive { get; }
        void Activate();
        event EventHandler<ActivationEventArgs> Activated;
    }

    public interface IDeactivate
    {
        void Deactivate(bool close);
        event EventHandler<DeactivationEventArgs> Deactivated;
    }

    public interface IClose
    {
        void TryClose();
    }

    public interface IGuardClose : IClose
    {
        /// <summary>Answers through the callback, at once or later.</summary>
        void CanClose(Action<bool> callback);
    }

    public interface IChild
    {
        object Parent { get; set; }
    }

    public interface IScreen : IHaveDisplayName, IActivate, IDeactivate, IGuardClose, INotifyPropertyChangedEx
    {
    }

    public class ViewAttachedEventArgs : EventArgs
    {
        public object View { get; set; }
        public object Context { get; set; }
    }

    public interface IViewAware
    {
        void AttachView(object view, object context = null);
        object GetView(object context = null);
        event EventHandler<ViewAttachedEventArgs> ViewAttached;
    }

    public class ViewAware : PropertyChangedBase, IViewAware
    {
        private static readonly object DefaultContext = new object();
        private readonly Dictionary<object, object> _views = new Dictionary<object, object>();

        public event EventHandler<ViewAttachedEventArgs> ViewAttached;

        /// <summary>The attached views, one per context.</summary>
        internal ICollection<object> Views
        {
            get { return _views.Values; }
        }

        public void AttachView(object view, object context = null)
        {
            _views[context ?? DefaultContext] = view;
            OnViewAttached(view, context);
            var handler = ViewAttached;
            if (handler != null)
                handler(this, new ViewAttachedEventArgs { View = view, Context = context });
        }

        public virtual object GetView(object context = null)
        {
            object view;
            _views.TryGetValue(context ?? DefaultContext, out view);
            return view;
        }

        protected virtual void OnViewAttached(object view, object context)
        {
        }

        protected virtual void OnViewLoaded(object view)
        {
        }

        internal void ViewLoaded(object view)
        {
            OnViewLoaded(view);
        }
    }

    public class Screen : ViewAware, IScreen, IChild
    {
        /// <summary>Closes a view (a window, a popup); set by the WPF part. Returns false when the view cannot close.</summary>
        internal static Func<object, bool?, bool> CloseView = (view, dialogResult) => false;

        private object _parent;
        private string _displayName;
        private bool _isActive;

        public Screen()
        {
            _displayName = GetType().FullName;
        }

        public event EventHandler<ActivationEventArgs> Activated;
        public event EventHandler<DeactivationEventArgs> Deactivated;

        public virtual object Parent
        {
            get { return _parent; }
            set
            {
                _parent = value;
                NotifyOfPropertyChange("Parent");
            }
        }

        public virtual string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                NotifyOfPropertyChange("DisplayName");
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            private set
            {
                _isActive = value;
                NotifyOfPropertyChange("IsActive");
            }
        }

        public bool IsInitialized { get; private set; }

        public void Activate()
        {
            if (IsActive)
                return;

            IsInitialized = true;
            IsActive = true;
            OnActivate();

            var handler = Activated;
            if (handler != null)
                handler(this, new ActivationEventArgs());
        }

        /// <summary>Deactivates an active screen; closing also reaches a screen that was initialized but is inactive.</summary>
        public void Deactivate(bool close)
        {
            if (!IsActive && !(IsInitialized && close))
                return;

            IsActive = false;
            OnDeactivate(close);

            var handler = Deactivated;
            if (handler != null)
                handler(this, new DeactivationEventArgs { WasClosed = close });
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }

        public virtual void TryClose()
        {
            TryClose(null);
        }

        /// <summary>
        /// A screen in a conductor asks it to close the screen; otherwise its views are closed, a dialog window
        /// with the given result.
        /// </summary>
        public virtual void TryClose(bool? dialogResult)
        {
            var conductor = Parent as IConductor;
            if (conductor != null)
            {
                conductor.DeactivateItem(this, true);
                return;
            }

            if (!Views.ToList().Aggregate(false, (closed, view) => CloseView(view, dialogResult) | closed))
                LogManager.GetLog(typeof(Screen)).Warn("TryClose of {0} found no conductor and no view that can close.", GetType().Name);
        }
    }

    public static class ScreenExtensions
    {
        /// <summary>Activates the child whenever the parent is activated.</summary>
        public static void ActivateWith(this IActivate child, IActivate parent)
        {
            parent.Activated += (sender, e) => child.Activate();
        }
    }
}
