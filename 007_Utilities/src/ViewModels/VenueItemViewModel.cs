/*
 * Wraps a venue item model for the design surface and derives everything else from it and from the
 * surrounding services. The location is stored in the model's location hint, rounded to whole
 * units, and a moved item is restored by an undo step that DoLocationChange pushes to the
 * caretaker. Move, resize, delete and rename rights follow from IsReadOnly, the parent's kiosk
 * mode and whether the state machine is offline. The handlers for session and mode messages only
 * raise change notifications so that bindings read those rights again. The constructor subscribes
 * to the event aggregator, and Dispose must be called to unsubscribe.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using AccessControl;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using PMComponents;

namespace Utilities.ViewModels
{
    /// <summary>
    /// The surface view model of a venue item (device, container, note): it wraps the model,
    /// keeps the selection, the location on the surface and the context menu, and follows the
    /// session and the modes of the state machine. Derived view models give the size.
    /// </summary>
    public abstract class VenueItemViewModel<T> : Screen, IVenueObject, IHaveDataModel<T>, IHaveExtendedRectangleBounds,
        IHandle<ISessionChangedMessage>, IHandleModeChanged<IModeChangedMessage>, IHaveContextMenu,
        IHiddenProperties, IEquatable<IVenueObject>
        where T : class, IVenueItem
    {
        #region Fields

        /// <summary>
        /// The view models by the key of their model, so that undo steps that hold only a key find
        /// the view model that shows the element now.
        /// </summary>
        protected static readonly Dictionary<IVenueElementKey, VenueItemViewModel<T>> UndoableViewModels =
            new Dictionary<IVenueElementKey, VenueItemViewModel<T>>();

        protected readonly T _model;
        protected readonly ISurface _parent;
        protected readonly IVenueViewModelFactory _viewModelFactory;
        protected readonly IEventAggregator _events;
        protected readonly IStateMachine _stateMachine;
        /// <summary>
        /// Kept for the life of the view model: SetupContextMenu empties and refills this same
        /// collection, and ContextMenuItems only wraps it.
        /// </summary>
        protected readonly ObservableCollection<IMenuItemViewModel> _contextMenuItems = new ObservableCollection<IMenuItemViewModel>();
        protected bool _isSelected;
        private bool _isVisible = true;
        private double _surfaceScale = 1.0;
        private IVenueDisplayOptions _displayOptionsProxy;

        #endregion

        protected VenueItemViewModel(T model, ISurface parent, IVenueViewModelFactory viewModelFactory,
            IEventAggregator events, IStateMachine stateMachine)
        {
            _model = model;
            _parent = parent;
            _viewModelFactory = viewModelFactory;
            _events = events;
            _stateMachine = stateMachine;

            // The aggregator keeps this instance subscribed until Dispose runs. SetupContextMenu
            // is virtual and runs here, before a derived constructor's body, so an override must
            // not rely on fields that constructor sets.
            _events.Subscribe(this);
            SetupContextMenu();
        }

        #region Model

        [Browsable(false)]
        public T Model
        {
            get { return _model; }
        }

        [Browsable(false)]
        public IVenueElementKey Key
        {
            get { return _model.Key; }
        }

        [Browsable(false)]
        public virtual DeviceContainerType ContainerType
        {
            get
            {
                var container = _model as IHaveContainerType;
                // A model that does not declare a container type reports the enum's default value.
                return container == null ? default(DeviceContainerType) : container.ContainerType;
            }
        }

        public virtual string Name
        {
            get { return _model.Name; }
            set
            {
                // An unchanged name neither calls the hook nor raises a notification.
                if (_model.Name == value)
                    return;

                DoNameChangeHook(value);
                NotifyOfPropertyChange(() => Name);
            }
        }

        /// <summary>
        /// Renames the model; a derived view model that renames through another service overrides it.
        /// </summary>
        protected virtual void DoNameChangeHook(string newName)
        {
            _model.Name = newName;
        }

        [Browsable(false)]
        public virtual bool IsNameEditable
        {
            // Renaming is allowed only when the item is writable and the state machine is in the
            // offline mode.
            get { return !IsReadOnly && _stateMachine.IsInMode(TeltaNexApplication.OFFLINE); }
        }

        [Browsable(false)]
        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        [Browsable(false)]
        protected ISession Session
        {
            // Read from CheckPoint on every access, so it always reflects the current session
            // rather than one cached at construction.
            get { return CheckPoint.CurrentSession; }
        }

        [Browsable(false)]
        public bool IsKioskModeActive
        {
            // An item with no parent surface is never in kiosk mode.
            get { return _parent != null && _parent.IsKioskModeActive; }
        }

        #endregion

        #region Location and bounds

        /// <summary>
        /// The location is kept by the model as its hint (whole units), so it survives the view model.
        /// </summary>
        [Browsable(false)]
        public Point Location
        {
            get { return new Point(_model.LocationHint.X, _model.LocationHint.Y); }
            set
            {
                // Math.Round rounds midpoints to even, so an X of 10.5 is stored as 10 and 11.5 as
                // 12. RectangleBounds is also notified because it is built from Location.
                _model.LocationHint = new System.Drawing.Point((int)Math.Round(value.X), (int)Math.Round(value.Y));
                NotifyOfPropertyChange(() => Location);
                NotifyOfPropertyChange(() => RectangleBounds);
            }
        }

        /// <summary>
        /// While set (during a resize), location changes record no undo step of their own.
        /// </summary>
        [Browsable(false)]
        public bool DisableLocationUndo { get; set; }

        public virtual Point DoLocationChange(Point newLocation)
        {
            // Compared with the stored, already rounded location. From a stored (10,20), a new
            // (10.4,20) differs, so it is set, stored again as (10,20), and still recorded as an
            // undo step. The caller gets back the unrounded point.
            Point oldLocation = Location;
            if (oldLocation == newLocation)
                return newLocation;

            Location = newLocation;
            // The undo step holds this instance, not the key, so it acts on this view model even
            // if another one later shows the same element.
            if (!DisableLocationUndo)
                Caretaker.Instance.Add(new UndoLocationChange(this, oldLocation, newLocation));
            return newLocation;
        }

        /// <summary>
        /// A resizable model gives its own size; other view models give theirs.
        /// </summary>
        [Browsable(false)]
        public virtual Rect RectangleBounds
        {
            get
            {
                var resizable = _model as IResizableModel;
                // A model without a size gives a zero-sized rectangle at the item's location.
                return resizable == null ? new Rect(Location, new Size())
                    : new Rect(Location, new Size(resizable.ItemWidth, resizable.ItemHeight));
            }
        }

        [Browsable(false)]
        public virtual Rect ExtendedRectangleBounds
        {
            // By default the extended bounds add nothing to the item's own rectangle.
            get { return RectangleBounds; }
        }

        [Browsable(false)]
        public double SurfaceScale
        {
            get { return _surfaceScale; }
            set
            {
                _surfaceScale = value;
                NotifyOfPropertyChange(() => SurfaceScale);
            }
        }

        #endregion

        #region Display

        /// <summary>
        /// Options a container hands its children; null when the item follows its surface.
        /// </summary>
        [Browsable(false)]
        public IVenueDisplayOptions DisplayOptionsProxy
        {
            get { return _displayOptionsProxy; }
            set
            {
                _displayOptionsProxy = value;
                // DisplayOptions is derived from this field, so its bindings are the ones
                // notified.
                NotifyOfPropertyChange(() => DisplayOptions);
            }
        }

        [Browsable(false)]
        public IVenueDisplayOptions DisplayOptions
        {
            // The as binds before ??, so without a proxy this falls back to the parent, and it is
            // null when the parent does not provide display options.
            get { return _displayOptionsProxy ?? _parent as IVenueDisplayOptions; }
        }

        [Browsable(false)]
        public virtual bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                NotifyOfPropertyChange(() => IsVisible);
            }
        }

        [Browsable(false)]
        public virtual Brush SelectionBrush
        {
            // Only a selected item has a brush, which comes from the shared selection canvas.
            get { return _isSelected ? Canvases.SelectionCanvas.SelectionBrush : null; }
        }

        #endregion

        #region Selection

        [Browsable(false)]
        public virtual bool IsSelectable
        {
            // A hidden item cannot be selected through Select.
            get { return IsVisible; }
        }

        [Browsable(false)]
        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Setting the same value raises no notifications, so repeated selection passes
                // cause no rebinding.
                if (_isSelected == value)
                    return;

                _isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
                NotifyOfPropertyChange(() => SelectionBrush);
            }
        }

        public void Select()
        {
            // Select does nothing for an item that is not selectable, while Unselect always clears
            // the selection.
            if (IsSelectable)
                IsSelected = true;
        }

        public void Unselect()
        {
            IsSelected = false;
        }

        public virtual bool IsElementAtOffsetSelected(Point pointOffset)
        {
            // The base ignores the offset and treats the whole item as one element.
            return IsSelected;
        }

        public virtual UIElement GetDesiredSelection(Point point)
        {
            // Null means the item has no sub-element to select at that point.
            return null;
        }

        #endregion

        #region Editing

        [Browsable(false)]
        public virtual bool CanMove
        {
            // Moving needs a writable item, no kiosk mode and the offline mode. Resizing and both
            // z-order commands follow this rule unless overridden.
            get { return !IsReadOnly && !IsKioskModeActive && _stateMachine.IsInMode(TeltaNexApplication.OFFLINE); }
        }

        [Browsable(false)]
        public virtual bool CanResize
        {
            get { return CanMove; }
        }

        [Browsable(false)]
        public virtual bool CanDelete
        {
            // Deleting depends only on IsReadOnly, and cut and copy follow it, so they stay
            // possible online and in kiosk mode.
            get { return !IsReadOnly; }
        }

        [Browsable(false)]
        public virtual bool CanCutAndCopy
        {
            get { return CanDelete; }
        }

        [Browsable(false)]
        public virtual bool CanBringToFront
        {
            get { return CanMove; }
        }

        [Browsable(false)]
        public virtual bool CanSendToBack
        {
            get { return CanMove; }
        }

        #endregion

        #region Context menu

        public void ResetContextMenu()
        {
            // Clearing and refilling the collection is not enough on its own, because each get of
            // ContextMenuItems builds a new wrapper that bindings must fetch again.
            SetupContextMenu();
            NotifyOfPropertyChange(() => ContextMenuItems);
        }

        [Browsable(false)]
        public virtual ReadOnlyObservableCollection<IMenuItemViewModel> ContextMenuItems
        {
            // A new read-only wrapper over the same collection on every get, so callers can watch
            // the collection but cannot change it.
            get { return new ReadOnlyObservableCollection<IMenuItemViewModel>(_contextMenuItems); }
        }

        /// <summary>
        /// Fills the context menu; derived view models add their entries after the base's.
        /// </summary>
        protected virtual void SetupContextMenu()
        {
            // Emptied first so that calling ResetContextMenu again does not duplicate entries.
            _contextMenuItems.Clear();
        }

        #endregion

        #region Messages

        public virtual void Handle(ISessionChangedMessage message)
        {
            // A session change can alter who may rename, so the binding re-reads the rule.
            NotifyOfPropertyChange(() => IsNameEditable);
        }

        public virtual void Handle(IModeChangedMessage message)
        {
            // These properties depend on the state machine's mode, so they are re-read after a
            // mode change.
            NotifyOfPropertyChange(() => IsNameEditable);
            NotifyOfPropertyChange(() => IsSelectable);
            NotifyOfPropertyChange(() => CanMove);
        }

        #endregion

        public virtual void Dispose()
        {
            // Without this call the aggregator keeps delivering messages to this instance.
            _events.Unsubscribe(this);
        }

        #region Hidden properties

        private readonly System.Collections.ArrayList _hiddenProperties = new System.Collections.ArrayList();

        /// <summary>
        /// The properties this item hides in the property editor; derived view models add to it.
        /// </summary>
        [Browsable(false)]
        public System.Collections.ArrayList HiddenProperties
        {
            get { return _hiddenProperties; }
        }

        [Browsable(false)]
        public virtual System.Collections.ArrayList FactoryHiddenProperties
        {
            // A new empty list on each access, so anything a caller adds to it is lost.
            get { return new System.Collections.ArrayList(); }
        }

        /// <summary>Properties hidden by the item's current state.</summary>
        [Browsable(false)]
        public virtual System.Collections.ArrayList DynamicHiddenProperties
        {
            // Also built anew on each access; an override computes it from the current state.
            get { return new System.Collections.ArrayList(); }
        }

        public bool IsHiddenProperty(string propertyName)
        {
            // Contains uses Equals, so property names match case-sensitively against all three
            // lists.
            return HiddenProperties.Contains(propertyName) || FactoryHiddenProperties.Contains(propertyName)
                || DynamicHiddenProperties.Contains(propertyName);
        }

        #endregion

        /// <summary>
        /// Two venue objects are equal when they show the same venue element.
        /// </summary>
        public bool Equals(IVenueObject other)
        {
            // An item whose key is null equals nothing, not even itself.
            return other != null && Key != null && Key.Equals(other.Key);
        }

        /// <summary>
        /// Moves an item back to where it stood, and forward again.
        /// </summary>
        private class UndoLocationChange : Foundation.ICommand
        {
            /// <summary>
            /// A direct reference to the view model, where UndoResizeObject finds its object again
            /// by key.
            /// </summary>
            private readonly VenueItemViewModel<T> _item;
            private readonly Point _oldLocation;
            private readonly Point _newLocation;

            public UndoLocationChange(VenueItemViewModel<T> item, Point oldLocation, Point newLocation)
            {
                _item = item;
                _oldLocation = oldLocation;
                _newLocation = newLocation;
            }

            public bool Execute()
            {
                // Sets Location directly instead of calling DoLocationChange, so redoing a move
                // records no new undo step. It always reports success.
                _item.Location = _newLocation;
                return true;
            }

            public bool Unexecute()
            {
                // Like Execute, it bypasses DoLocationChange so undoing records nothing, and it
                // always reports success.
                _item.Location = _oldLocation;
                return true;
            }
        }
    }
}
