using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using PMComponents;
using Utilities.Canvases;

namespace Utilities.ViewModels
{
    /// <summary>
    /// A design surface screen: it holds the surface objects, their selection, the zoom and
    /// scroll offset of the canvas that shows them, the clipboard and drag and drop. Derived
    /// surfaces say which models they accept and how a model becomes a view model.
    /// </summary>
    public abstract class Surface<T> : Screen, ISurface, IHaveClipboardReadyItems, IHandle<ModelSupportMessage>
        where T : class, ISurfaceObject
    {
        #region Fields

        protected readonly IWindowGovernor _windowGovernor;
        protected readonly ISurfaceFactory _surfaceFactory;
        protected readonly IEventAggregator _events;
        protected readonly IClipboardWrapper _clipboard;
        protected readonly IStateMachine _stateMachine;
        protected readonly IPreferences _prefs;
        protected readonly IViewModelUndoStore _undoStore;
        protected readonly IRoomCombineNavigationViewModel _roomCombineNavigationViewModel;
        private readonly IGridInfo _gridInfo;

        protected readonly BindableCollection<T> _items = new BindableCollection<T>();
        protected readonly BindableCollection<IMenuItemViewModel> _contextMenuItems = new BindableCollection<IMenuItemViewModel>();
        private readonly List<IHandleClickOnBlankArea> _clickOnBlankAreaListeners = new List<IHandleClickOnBlankArea>();

        /// <summary>
        /// The canvas that shows this surface; null until the view hands it over.
        /// </summary>
        protected ZoomDragCanvas _canvas;
        protected IMenuItemViewModel _newMenu;
        protected ContextMenu _rightClickDragContextMenu;
        protected Point _contextMenuOpenLocation;
        protected bool _isContextMenuInitialized;
        protected bool _isKioskModeActive;

        protected double _minimumZoom;
        protected double _maximumZoom;
        protected double _defaultMinimumZoom;
        protected double _overrideZoom;
        private double _scale = 1.0;
        private Vector _offsetFromOrigin;
        private Rect _bounds;
        private string _searchContent = string.Empty;
        private bool _isMatchCase;
        private ICollectionView _collectionView;

        #endregion

        protected Surface(IWindowGovernor windowGovernor, ISurfaceFactory surfaceFactory, IEventAggregator events,
            IClipboardWrapper clipboard, IGridInfo grid, IStateMachine stateMachine, IPreferences prefs,
            IViewModelUndoStore undoStore, IRoomCombineNavigationViewModel roomCombineNavigationViewModel)
        {
            _windowGovernor = windowGovernor;
            _surfaceFactory = surfaceFactory;
            _events = events;
            _clipboard = clipboard;
            _gridInfo = grid;
            _stateMachine = stateMachine;
            _prefs = prefs;
            _undoStore = undoStore;
            _roomCombineNavigationViewModel = roomCombineNavigationViewModel;

            CanShow = true;
            _events.Subscribe(this);
        }

        #region Items

        public BindableCollection<T> Items
        {
            get { return _items; }
        }

        public IEnumerable<ISurfaceObject> SurfaceObjects
        {
            get { return _items; }
        }

        public IEnumerable<T> SelectedItems
        {
            get { return _items.Where(i => i.IsSelected); }
        }

        /// <summary>
        /// The selected items at the bottom of any grouping; a surface without groups returns its
        /// selection.
        /// </summary>
        protected virtual List<T> SelectedLeafItems
        {
            get { return SelectedItems.ToList(); }
        }

        public IEnumerable<object> GetSelectedLeafItems()
        {
            return SelectedLeafItems.Cast<object>();
        }

        public IEnumerable<object> GetSelection()
        {
            return SelectedItems.Cast<object>();
        }

        public System.Collections.IEnumerable ClipboardReadyItems
        {
            get { return SelectedLeafItems.Where(i => i.CanCutAndCopy).Select(GetModel).Where(m => m != null).ToList(); }
        }

        /// <summary>
        /// The items of the layer being edited; a surface without layers edits all of them.
        /// </summary>
        protected virtual IEnumerable<T> GetActiveLayerItems()
        {
            return _items;
        }

        /// <summary>
        /// The key of the layer being edited; null for a surface without layers.
        /// </summary>
        protected virtual IVenueElementKey LayerKey
        {
            get { return null; }
        }

        public virtual void Add(T item)
        {
            Add(item, item.Location);
        }

        public virtual void Add(T item, Point location)
        {
            item.Location = SnapToGrid(location);
            item.SurfaceScale = Scale;
            if (!_items.Contains(item))
                _items.Add(item);
            RefreshBounds();
        }

        /// <summary>
        /// Adds the items, each at its own location.
        /// </summary>
        public virtual void Add(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
                Add(item);
        }

        /// <summary>
        /// Adds the items at the drop point. BasedOnValue keeps their places relative to the first
        /// item; otherwise they are set side by side from the drop point, one row after another
        /// inside the view port when one is given, the margins (width, height) apart.
        /// </summary>
        public virtual void Add(IEnumerable<T> items, Point dropPoint, PlacementStrategy strategy, Vector margins, Rect viewPort)
        {
            var list = items.ToList();
            if (list.Count == 0)
                return;
            var origin = list[0].Location;
            var step = GridSize * 2 + margins.X;
            var rowStep = GridSize * 2 + margins.Y;
            var next = dropPoint;
            foreach (var item in list)
            {
                if (strategy == PlacementStrategy.BasedOnValue)
                {
                    Add(item, dropPoint + (item.Location - origin));
                    continue;
                }
                if (!viewPort.IsEmpty && next.X > viewPort.Right && next.X > dropPoint.X)
                    next = new Point(dropPoint.X, next.Y + rowStep);
                Add(item, next);
                next.X += step;
            }
        }

        public virtual void Remove(T item)
        {
            if (_items.Remove(item))
                RefreshBounds();
        }

        public virtual T Find(IVenueElementKey key)
        {
            return _items.OfType<IHaveKey<IVenueElementKey>>().FirstOrDefault(i => key.Equals(i.Key)) as T;
        }

        public virtual ISurfaceObject Find<K>(K key) where K : IEquatable<K>
        {
            return _items.OfType<IHaveKey<K>>().FirstOrDefault(i => key.Equals(i.Key)) as ISurfaceObject;
        }

        /// <summary>
        /// Removes the elements from the surface and disposes of them.
        /// </summary>
        public virtual void RemoveElements(List<T> items)
        {
            foreach (var item in items)
            {
                Remove(item);
                item.Dispose();
            }
        }

        public virtual void RemoveAllElements()
        {
            RemoveElements(_items.ToList());
        }

        public virtual void FileLoaded()
        {
            RefreshBounds();
            ZoomToFit();
        }

        #endregion

        #region Models

        /// <summary>
        /// The model types this surface makes view models for.
        /// </summary>
        protected virtual IList<Type> AcceptedModelTypes
        {
            get { return new List<Type>(); }
        }

        /// <summary>
        /// The model that adds and removes the simple objects (labels, shapes) of this surface.
        /// </summary>
        protected virtual ISupportSimpleModels ModelSupport
        {
            get { return null; }
        }

        protected virtual bool CheckTypeCompatibility(Type type)
        {
            return AcceptedModelTypes.Any(t => t.IsAssignableFrom(type));
        }

        /// <summary>
        /// The model to copy for a view model: the model of a simple object (label, shape); derived
        /// surfaces give the models of their other view models.
        /// </summary>
        protected virtual ISerializable GetModel(T viewModel)
        {
            var simple = viewModel as ISimpleObject;
            return simple == null ? null : simple.Model as ISerializable;
        }

        /// <summary>
        /// The view model of a simple object's model, made by the surface factory; null for other models.
        /// </summary>
        protected virtual T MakeViewModel(ISerializable model)
        {
            var simple = model as IResizableModel;
            return simple == null ? null : _surfaceFactory.Create(simple, this) as T;
        }

        /// <summary>
        /// Called with a model dropped or created for this surface; makes its view model and adds it.
        /// </summary>
        protected virtual void CreateSurfaceObject(object model)
        {
            var serializable = model as ISerializable;
            if (serializable == null || !CheckTypeCompatibility(model.GetType()))
                return;
            var viewModel = MakeViewModel(serializable);
            if (viewModel != null)
                Add(viewModel);
        }

        public void AddSimpleObject(IResizableModel model)
        {
            var support = ModelSupport;
            if (support != null)
                support.Add(model, LayerKey);
        }

        public virtual void Handle(ModelSupportMessage message)
        {
            if (message.Action == SurfaceAction.Add || message.Action == SurfaceAction.Create)
            {
                CreateSurfaceObject(message.Model);
            }
            else
            {
                var key = message.Model as IHaveKey<IVenueElementKey>;
                var item = key == null ? null : Find(key.Key);
                if (item != null)
                    RemoveElements(new List<T> { item });
            }
        }

        #endregion

        #region Clipboard and editing

        public virtual bool CanAdd
        {
            get { return !_isKioskModeActive; }
        }

        public virtual bool CanCopy
        {
            get { return SelectedLeafItems.Any(i => i.CanCutAndCopy); }
        }

        public virtual bool CanPaste
        {
            get { return !_isKioskModeActive && _clipboard.Peek().Any(CheckTypeCompatibility); }
        }

        public virtual bool CanDelete
        {
            get { return !_isKioskModeActive && SelectedLeafItems.Any(i => i.CanDelete); }
        }

        public virtual bool CanCut
        {
            get { return CanCopy && CanDelete; }
        }

        public virtual void Copy()
        {
            if (CanCopy)
                _clipboard.Copy(this);
        }

        public virtual void Cut()
        {
            if (CanCopy && CanDelete && _clipboard.Cut(this))
                RemoveElements(SelectedLeafItems.Where(i => i.CanCutAndCopy && i.CanDelete).ToList());
        }

        /// <summary>
        /// Called by the clipboard with the models of a cut: their view models leave the surface.
        /// </summary>
        public virtual void RemoveCutItems(ICollection<ISerializable> itemsToRemove)
        {
            RemoveElements(_items.Where(i => itemsToRemove.Contains(GetModel(i))).ToList());
        }

        /// <summary>
        /// A surface shows the navigation pane when it becomes the workspace.
        /// </summary>
        public virtual void SetPaneVisibility(IWindowGovernor governor, IWindowViewModel navigationViewModel)
        {
            var pane = governor.Find(navigationViewModel);
            if (pane != null)
                pane.Visibility = Visibility.Visible;
        }

        public virtual void Paste()
        {
            _clipboard.Paste(this);
        }

        public virtual void Delete()
        {
            RemoveElements(SelectedLeafItems.Where(i => i.CanDelete).ToList());
        }

        /// <summary>
        /// Called by the clipboard with the pasted models: each accepted model gets a view model,
        /// and the pasted items become the selection.
        /// </summary>
        public virtual void AddPastedItems(ICollection<ISerializable> models)
        {
            var viewModels = new HashSet<T>();
            var modelsWithoutViewModels = new List<ISerializable>();
            foreach (var model in models.Where(m => CheckTypeCompatibility(m.GetType())))
            {
                var viewModel = MakeViewModel(model);
                if (viewModel != null)
                    viewModels.Add(viewModel);
                else
                    modelsWithoutViewModels.Add(model);
            }
            SelectOnly(PasteViewModels(viewModels, modelsWithoutViewModels).Cast<ISelectable>());
        }

        /// <summary>
        /// Places the view models made for pasted models, moved one grid step from where they were
        /// copied; returns those that are on the surface now.
        /// </summary>
        protected virtual HashSet<T> PasteViewModels(HashSet<T> viewModels, ICollection<ISerializable> modelsWithoutViewModels)
        {
            var step = new Vector(GridSize, GridSize);
            foreach (var viewModel in viewModels)
                Add(viewModel, viewModel.Location + step);
            return viewModels;
        }

        #endregion

        #region Selection

        public virtual void Handle(SelectionEvent message)
        {
            NotifyOfPropertyChange(() => CanCopy);
            NotifyOfPropertyChange(() => CanDelete);
            NotifyOfPropertyChange(() => CanCut);
            NotifyOfPropertyChange(() => CanPaste);
        }

        public void SelectOnly(ISelectable select)
        {
            SelectOnly(new[] { select });
        }

        public void SelectOnly(IEnumerable<ISelectable> select)
        {
            var toSelect = select.Where(s => s != null).ToList();
            foreach (var item in _items.Where(i => i.IsSelected && !toSelect.Contains(i)).ToList())
                item.Unselect();
            foreach (var item in toSelect.Where(s => !s.IsSelected))
                item.Select();
            PublishSelection(toSelect.Cast<object>().ToArray(), new object[0]);
        }

        public void UnselectOnly(ISelectable unSelect)
        {
            UnselectOnly(new[] { unSelect });
        }

        public void UnselectOnly(IEnumerable<ISelectable> unSelect)
        {
            var toUnselect = unSelect.Where(s => s != null && s.IsSelected).ToList();
            foreach (var item in toUnselect)
                item.Unselect();
            PublishSelection(new object[0], toUnselect.Cast<object>().ToArray());
        }

        protected void UnselectItems(IEnumerable<T> items)
        {
            UnselectOnly(items.Cast<ISelectable>().ToList());
        }

        public virtual bool CanSelectAll
        {
            get { return !_isKioskModeActive && GetActiveLayerItems().Any(); }
        }

        /// <summary>
        /// Selects every item of the layer being edited.
        /// </summary>
        public virtual void SelectAll()
        {
            SelectOnly(GetActiveLayerItems().Cast<ISelectable>().ToList());
        }

        public void UnselectAll()
        {
            UnselectOnly(_items.Where(i => i.IsSelected).Cast<ISelectable>().ToList());
        }

        private void PublishSelection(object[] selected, object[] deselected)
        {
            if (selected.Length == 0 && deselected.Length == 0)
                return;
            _events.Publish(new SelectionEvent { SelectedItems = selected, DeselectedItems = deselected }, null);
        }

        #endregion

        #region Order

        public void SendToBackCommand()
        {
            foreach (var item in SelectedItems.ToList())
                SendToBackCommand(item);
        }

        public void BringToFrontCommand()
        {
            foreach (var item in SelectedItems.ToList())
                BringToFrontCommand(item);
        }

        /// <summary>
        /// The item order is the drawing order: the first item is drawn at the back.
        /// </summary>
        public void SendToBackCommand(IVisible visibleObject)
        {
            var item = visibleObject as T;
            if (item != null && _items.Remove(item))
                _items.Insert(0, item);
        }

        public void BringToFrontCommand(IVisible visibleObject)
        {
            var item = visibleObject as T;
            if (item != null && _items.Remove(item))
                _items.Add(item);
        }

        #endregion

        #region Zoom, grid and canvas

        public IGridInfo GridInfo
        {
            get { return _gridInfo; }
        }

        public int GridSize
        {
            get { return _gridInfo.GridSize; }
        }

        /// <summary>
        /// The size of the squares the canvas draws behind the items; 0 draws none.
        /// </summary>
        public virtual double GridRectSize
        {
            get { return GridSize; }
        }

        public bool IsKioskModeActive
        {
            get { return _isKioskModeActive; }
        }

        public double Scale
        {
            get { return _scale; }
            set
            {
                var scale = Math.Max(MinimumZoom, Math.Min(MaximumZoom, value));
                if (scale == _scale)
                    return;
                _scale = scale;
                foreach (var item in _items)
                    item.SurfaceScale = _scale;
                NotifyOfPropertyChange(() => Scale);
            }
        }

        public double MinimumZoom
        {
            get { return _minimumZoom; }
            set
            {
                _minimumZoom = value;
                NotifyOfPropertyChange(() => MinimumZoom);
            }
        }

        public double MaximumZoom
        {
            get { return _maximumZoom; }
        }

        public double DefaultMinimumZoom
        {
            get { return _defaultMinimumZoom; }
        }

        /// <summary>
        /// The zoom used when the content sets none of its own.
        /// </summary>
        public double OverrideZoom
        {
            get { return _overrideZoom; }
            set
            {
                _overrideZoom = value;
                NotifyOfPropertyChange(() => OverrideZoom);
            }
        }

        public bool HasVisibleItems
        {
            get { return _items.Any(); }
        }

        public Vector OffsetFromOrigin
        {
            get { return _offsetFromOrigin; }
            set
            {
                _offsetFromOrigin = value;
                _gridInfo.ProvideWithSurfaceOffset(value);
                NotifyOfPropertyChange(() => OffsetFromOrigin);
            }
        }

        /// <summary>
        /// The bounding box of the surface contents.
        /// </summary>
        public Rect Bounds
        {
            get { return _bounds; }
            set
            {
                _bounds = value;
                NotifyOfPropertyChange(() => Bounds);
            }
        }

        /// <summary>
        /// The scroll position: the surface point shown at the top left of the canvas.
        /// </summary>
        public double ScrollX
        {
            get { return OffsetFromOrigin.X; }
        }

        public double ScrollY
        {
            get { return OffsetFromOrigin.Y; }
        }

        /// <summary>
        /// The size of the canvas on screen: the view draws the canvas at the surface's scale.
        /// </summary>
        public double CanvasWidth
        {
            get { return _canvas == null ? 0 : _canvas.ActualWidth * Scale; }
        }

        public double CanvasHeight
        {
            get { return _canvas == null ? 0 : _canvas.ActualHeight * Scale; }
        }

        /// <summary>
        /// The part of the surface shown, in surface coordinates.
        /// </summary>
        public Rect ViewPort
        {
            get
            {
                var scale = Scale <= 0 ? 1 : Scale;
                return new Rect((Point)OffsetFromOrigin, new Size(CanvasWidth / scale, CanvasHeight / scale));
            }
        }

        public List<IHandleClickOnBlankArea> ClickOnBlankAreaListeners
        {
            get { return _clickOnBlankAreaListeners; }
        }

        public void InitializeZoomDragCanvas(object zoomDragCanvas)
        {
            _canvas = zoomDragCanvas as ZoomDragCanvas;
        }

        public void ResetOffsetAndOverrideZoom()
        {
            OffsetFromOrigin = new Vector();
            OverrideZoom = MinimumZoom;
        }

        public void ZoomToFit()
        {
            RefreshBounds();
            if (HasVisibleItems)
                FitContentToBoundingBox(Bounds);
        }

        /// <summary>
        /// Zooms out only as far as needed to show all the content; never zooms in.
        /// </summary>
        public void MinimalZoomOutToFit()
        {
            RefreshBounds();
            if (HasVisibleItems && !ViewPort.Contains(Bounds))
                FitContentToBoundingBox(Bounds, true);
        }

        public void FitContentToBoundingBox(Rect boundingBox, bool minimalZoomToFit = false)
        {
            if (boundingBox.IsEmpty || CanvasWidth <= 0 || CanvasHeight <= 0)
                return;
            var fit = Math.Min(CanvasWidth / Math.Max(boundingBox.Width, 1), CanvasHeight / Math.Max(boundingBox.Height, 1));
            Scale = minimalZoomToFit ? Math.Min(Scale, fit) : fit;
            OffsetFromOrigin = new Vector(boundingBox.X, boundingBox.Y);
        }

        protected void RefreshBounds()
        {
            var bounds = Rect.Empty;
            foreach (var item in _items)
                bounds.Union(item.Location);
            Bounds = bounds;
        }

        private Point SnapToGrid(Point location)
        {
            if (_gridInfo == null || !_gridInfo.Enabled || _gridInfo.GridSize <= 0)
                return location;
            var size = _gridInfo.GridSize;
            return new Point(Math.Round(location.X / size) * size, Math.Round(location.Y / size) * size);
        }

        #endregion

        #region Drag and drop

        public virtual void HandleDragEnter(DragEventArgs e)
        {
        }

        public virtual void HandleDragOver(DragEventArgs e)
        {
        }

        /// <summary>
        /// A dropped model the surface accepts becomes a surface object.
        /// </summary>
        public virtual void HandleDrop(DragEventArgs e)
        {
            foreach (var format in e.Data.GetFormats())
            {
                var data = e.Data.GetData(format);
                if (data != null && CheckTypeCompatibility(data.GetType()))
                    CreateSurfaceObject(data);
            }
        }

        #endregion

        #region Search

        /// <summary>
        /// The items whose name holds the search text; all of them while the text is empty.
        /// </summary>
        public ICollectionView CollectionView
        {
            get
            {
                if (_collectionView == null)
                {
                    _collectionView = CollectionViewSource.GetDefaultView(_items);
                    _collectionView.Filter = MatchesSearch;
                }
                return _collectionView;
            }
        }

        public string SearchContent
        {
            get { return _searchContent; }
            set
            {
                _searchContent = value ?? string.Empty;
                NotifyOfPropertyChange(() => SearchContent);
                CollectionView.Refresh();
            }
        }

        public bool IsMatchCase
        {
            get { return _isMatchCase; }
            set
            {
                _isMatchCase = value;
                NotifyOfPropertyChange(() => IsMatchCase);
                CollectionView.Refresh();
            }
        }

        private bool MatchesSearch(object item)
        {
            if (string.IsNullOrEmpty(_searchContent))
                return true;
            var nameable = item as INameable;
            return nameable != null && nameable.Name != null
                && nameable.Name.IndexOf(_searchContent, _isMatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
        }

        #endregion

        #region Menus and modes

        public bool CanShow { get; set; }

        public List<string> SupportedMenuItems { get; set; }

        public BindableCollection<IMenuItemViewModel> ContextMenuItems
        {
            get { return _contextMenuItems; }
        }

        public virtual BindableCollection<IMenuItemViewModel> GetContextMenuItems()
        {
            return _contextMenuItems;
        }

        public virtual IList<IMenuItem> GetMenuItems(IList<object> defaultMenuItems = null)
        {
            return (defaultMenuItems ?? new List<object>()).OfType<IMenuItem>().ToList();
        }

        /// <summary>
        /// Keeps where the menu was opened, in surface coordinates, for the commands it offers.
        /// </summary>
        public virtual void OnContextMenuOpened(ContextMenuEventArgs e)
        {
            _contextMenuOpenLocation = new Point(e.CursorLeft, e.CursorTop) + OffsetFromOrigin;
            _isContextMenuInitialized = true;
        }

        public virtual void Handle(IModeChangedMessage message)
        {
            NotifyOfPropertyChange(() => CanAdd);
            NotifyOfPropertyChange(() => CanPaste);
            NotifyOfPropertyChange(() => CanDelete);
        }

        #endregion

        public virtual void Dispose()
        {
            _events.Unsubscribe(this);
            foreach (var item in _items.ToList())
                item.Dispose();
            _items.Clear();
        }
    }
}
