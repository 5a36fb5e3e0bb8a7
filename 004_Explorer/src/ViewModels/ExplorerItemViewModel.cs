using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.VELROVEL;
using TELTANEX.VALRIBEX.Storage;
using NetworkSynchronization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Explorer;
using Utilities;

namespace Explorer.ViewModels
{
    /// <summary>
    /// Provides the foundation and base implementation for the MVVM pattern for explorer view model objects.
    /// </summary>
    /// <typeparam name="K">The type of the unique ID of this explorer item. This must be a generic argument so we can write in a 
    /// better way the explorer item lookup.</typeparam>
    /// <typeparam name="T">The Model from the MVVM pattern. This should be the object that is actually reporesented.</typeparam>
	public abstract class ExplorerItemViewModel<K, T> : PropertyChangedBase, IExplorerItemViewModel<K, T>
		where K: IEquatable<K>, IComparable<K>
	{
		/// <summary>
		/// Constructs a new view model based on a model and a parent view model.
		/// The supplied model must not be null.
		/// </summary>
		/// <exception cref="ArgumentNullException">The supplied argument model must not be null.</exception>
        public ExplorerItemViewModel(T model, ITreeViewItem parent)
		{
			// A null model is rejected up front because Model, ProvideDataObject and the type
			// checks below all read _model without null checks.
			if (model == null)
				throw new ArgumentNullException("ExplorerItemViewModel constructor");

            _model = model;
            _parent = parent;
            _children = new BindableCollection<ITreeViewItem>();
            // CreateUniqueId is abstract and runs here inside the base constructor, so an override
            // sees its own class's fields before that class's constructor body has run.
            _id = CreateUniqueId();
            // Every item starts as a search match, so the tree shows everything until
            // ApplyCriteria is first run.
            _isMatch = true;

            // The matched flag is copied once from the device; later changes on the device do not
            // reach this item unless IsMatched is set again.
            if (_model is IAddressableDevice)
                _isMatched = ((IAddressableDevice)_model).IsMatched;
        }

		/// <summary>
		/// Expands this explorer item.
		/// </summary>																   
		public virtual void Expand()
		{
			IsExpanded = true;
		}

		/// <summary>
		/// Expands or collapses a view model item and all of the children of that view model item.
		/// </summary>
		/// <param name="isExpand">True to expand, false to collapse.</param>
		public virtual void ExpandAll(bool isExpand)
		{
			IsExpanded = isExpand;

			if (Children != null)
			{
				foreach (ITreeViewItem child in Children)
				{
					child.ExpandAll(isExpand);
				}
			}
		}

		/// <summary>
		/// Collapses all children.
		/// </summary>
		public virtual void CollapseChildren()
		{
            // Collapsing everything also collapses this item, so it is re-expanded to leave its
            // direct children visible.
            ExpandAll(false);
            Expand();
        }

        /// <summary>
        /// Gets whether or not this explorer item is already expanded.
        /// This occurs when CheckIfAlreadyExpanded is executed. This will be false if IsExpanded is set to false.
        /// </summary>
        public bool IsAlreadyExpanded
        {
            get { return _isAlreadyExpanded; }
        }

        /// <summary>
        /// The parent of this explorer item, if it exists.
        /// </summary>
        public ITreeViewItem Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// This explorer item's children, if they exist.
        /// </summary>
        public IObservableCollection<ITreeViewItem> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The unique id for this explorer item.
        /// It must implement IComparable for X, where X is the type of ID.
        /// This is enforced at compile time because of the class declaration.
        /// </summary>
        public K ID
        {
            get { return _id; }
        }

        /// <summary>
        /// Whether or not this explorer is item is selected
        /// </summary>
        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Selecting an item that is not selectable is ignored, but deselecting is always
                // allowed.
                if (value && !IsSelectable)
                    return;

                if (value != _isSelected)
                {
                    _isSelected = value;
                    NotifyOfPropertyChange("IsSelected");
                }
            }
        }

        /// <summary>
        /// IsMatch
        /// </summary>
        public bool IsMatch
        {
            get { return _isMatch; }
            set
            {
                if (_isMatch == value)
                    return;

                _isMatch = value;

                NotifyOfPropertyChange("IsMatch");
            }
        }

        /// <summary>
        /// Whether or not this explorer item is matched, based on Dante 0xFFE9 convenction
        /// </summary>
        public virtual bool IsMatched
        {
            get { return _isMatched; }
            set
            {
                if (_isMatched == value)
                    return;

                _isMatched = value;

                NotifyOfPropertyChange(() => IsMatched);
            }
        }

        public bool IsPlacedInVenue
        {
            // A device counts as placed only when its address is non-zero; any model that is not
            // an addressable device is never placed.
            get { return _model is IAddressableDevice && ((IAddressableDevice)_model).Address != 0; }
        }

        public bool IsShowingMatchedLEDs
        {
            // AKGNHNode models never show LED state, whatever the global LED setting is.
            get { return DeviceLEDState.Instance.IsShowingMatchedLEDs && !(_model is IAKGNHNode); }
        }

        public bool IsShowingUnmatchedLEDs
        {
            get { return DeviceLEDState.Instance.IsShowingUnmatchedLEDs && !(_model is IAKGNHNode); }
        }

        private bool CompareStrings(string source, string toCheck)
        {
            string source1, toCheck1;
            // Both sides are upper-cased with the invariant culture so the search ignores case and
            // does not depend on the user's locale, for example "mix" matches "Main MIXER".
            source1 = source.ToUpperInvariant();
            toCheck1 = toCheck.ToUpperInvariant();
            return source1.Contains(toCheck1);
        }

        /// <summary>
        /// Applies a search string to determine if this item and it's children are highlighted and selected.
        /// </summary>
        /// <param name="criteria">
        /// Search criteria to check against against other strings
        /// </param>
        /// <param name="ancestors">
        /// A reference to a Stack used to prevent recurisvely unraveling the entire tree each time this method is called.
        /// </param>
		/// <param name="filter">The filter that matched.</param>
        public void ApplyCriteria(string criteria, Stack<ITreeViewItem> ancestors, ExplorerFilter filter)
        {
            // MATCH CASE
            if (IsSearchMatched(criteria))
            {
                // An empty search matches every item, so running it resets IsMatch to true across
                // the whole tree.
                IsMatch = true;

                // Set this as matched and force parents to expand as well
                foreach (var ancestorView in ancestors)
                {
                    ancestorView.IsMatch = true;
                    // Ancestors expand only for a non-empty search; an empty search collapses
                    // every ancestor on the stack.
                    ancestorView.IsExpanded = !String.IsNullOrEmpty(criteria);
                }

                // When an object itself matches, its subtree is marked as matched without testing
                // the children's names again, and normal recursion stops here.
                if (this is IObjectExplorerItem && !string.IsNullOrEmpty(criteria))
                {
                    foreach (var childView in Children)
                    {
                        if (childView.IsFiltered(filter))
                            childView.ApplyCriteriaOnObject(criteria, ancestors, filter, true);
                    }

                    // Children are only applied to object when there is a search string.
                    return;
                }
            }
            else // NO MATCH
            {
                // A miss on this item does not stop the walk, because a descendant can still match
                // and mark this item through the ancestor stack.
                IsMatch = false;
            }

            // Branch case
            // Push self onto the queue
            ancestors.Push(this);

            foreach (var childView in Children)
            {
                // With an empty search every child is visited, including filtered-out ones, so
                // their match state is reset as well.
                if (childView.IsFiltered(filter) || String.IsNullOrEmpty(criteria))
                    childView.ApplyCriteria(criteria, ancestors, filter);
            }

            ancestors.Pop();
        }

        /// <summary>
        /// Applies a search string to determine if this item and it's children are highlighted and selected.
        /// This version is only used when traversing into children of an object that is already expaned via search.
        /// The children do not then need to be checked for a match via the context-free search string.
        /// </summary>
        /// <param name="criteria">Search criteria to check against against other strings.</param>
        /// <param name="ancestors">A reference to a Stack used to prevent recurisvely unraveling the entire tree each time this method is called.</param>
        /// <param name="filter">The explorer filter.</param>
        /// <param name="matched">The match state to use when this item does not match the search string.</param>
        public void ApplyCriteriaOnObject(string criteria, Stack<ITreeViewItem> ancestors, ExplorerFilter filter, bool matched)
        {
            // MATCH CASE
            if (IsSearchMatched(criteria))
            {
                IsMatch = true;

                // Set this as matched and force parents to expand as well
                foreach (var ancestorView in ancestors)
                {
                    ancestorView.IsMatch = true;
                    ancestorView.IsExpanded = !String.IsNullOrEmpty(criteria);
                }
            }
            else // NO MATCH
            {
                // When the name does not match, the state passed in by the caller is used, so
                // descendants of a matched object stay visible.
                IsMatch = matched;
            }

            // Branch case
            // Push self onto the queue
            ancestors.Push(this);

            foreach (var childView in Children)
            {
                // Children are always passed true, so a whole subtree under a matched object stays
                // matched even if no name in it matches.
                if (childView.IsFiltered(filter))
                    childView.ApplyCriteriaOnObject(criteria, ancestors, filter, true);
            }

            ancestors.Pop();
        }

		/// <summary>
		/// Determines whether this item view model is selectable.  If not, on selection it ignores the event.
		/// By default this explorer item is selectable.
		/// </summary>
		public virtual bool IsSelectable
		{
			get { return true; }
		}

        /// <summary>
        /// Whether or not this explorer item is expanded
        /// </summary>
        public virtual bool IsExpanded
        {
            get { return _isExpanded; }

            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;

                    // Regardless of whether this node is expanded it will always update on expanding.
                    if (_isExpanded)
                    {
                        // Children are filtered again only on expansion, so collapsed branches are
                        // not filtered until they are opened.
                        CollectionViewHelper.RecursiveFilter(Children, this.Explorer.Predicate, this.Explorer.Filter);
                    }

                    NotifyOfPropertyChange("IsExpanded");
                }

                // expand the parent as well, except in the Performance Manager
                if (_isExpanded && _parent != null && !ApplicationState.IsPerformanceManager)
                    _parent.IsExpanded = true;
            }
        }

        /// <summary>
        /// Whether or not this context menu contains menu items or not.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool HasContextMenu
        {
            get { return false; }
        }

        /// <summary>
        /// A non-static version to properly display prioritized dynamic GUI items.
        /// Stores object state.
        /// </summary>
        protected bool _isDisplayingDeviceInfo = TeltaNexApplication.Preferences != null ?
                                                 TeltaNexApplication.Preferences.AllowDeviceExplorerVerbosity :
                                                 false;

        /// <summary>
        /// If this item has changed.
        /// </summary>
        protected bool HasDeviceInfoVerbosityChanged
        {
            get
            {
                // With no preferences loaded, this always reports no change.
                if ((TeltaNexApplication.Preferences != null) &&
                    (_isDisplayingDeviceInfo != TeltaNexApplication.Preferences.AllowDeviceExplorerVerbosity)
                    )
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Fills the collection of context menu items.
        /// </summary>
        protected virtual void CreateContextMenuItems(BindableCollection<MenuItemViewModel> contextMenuItems)
        {
            // no-op
        }

        /// <summary>
        /// The container's explorer.  This always points to whatever the default explorer is, according
        /// to the service locator.
        /// </summary>
        private IExplorer Explorer
        {
            get
            {
                // The explorer is looked up lazily on first use, not in the constructor, so
                // creating an item does not require the service to be registered yet.
                if (_explorerUsePropertyNotThis == null)
                    _explorerUsePropertyNotThis = IoC.Get<IExplorer>();

                return _explorerUsePropertyNotThis;
            }
        }

        /// <summary>
        /// The collection of context menu items.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual BindableCollection<MenuItemViewModel> ContextMenuItems
        {
            get
            {
                // A new collection is built on every read, so menu items always reflect the
                // current state and are never shared between reads.
                BindableCollection<MenuItemViewModel> contextMenuItems = new BindableCollection<MenuItemViewModel>();
                CreateContextMenuItems(contextMenuItems);

                return contextMenuItems;
            }
        }

        /// <summary>
        /// Whether or not this explorer item supports name editing
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool CanEditName
        {
            get { return false; }
        }

        /// <summary>
        /// Whether or not this explorer item is in name editing mode
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool IsNameGettingEdited
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// An object that represent the view model of the widget floater extension view.
        /// </summary>
        public virtual object WidgetExtensionViewModel
        {
            get { return null; }
        }

        /// <summary>
        /// A network syncronization view model object that represents the Explorer Item's data exposed to the 
        /// public API.
        /// </summary>
        public virtual object ExplorerSyncronizationViewModel
        {
            get { return _nullSyncViewModel ?? (_nullSyncViewModel = new NullSynchronizationViewModel()); }
        }

        /// <summary>
        /// Gets a value indicating whether or not the properties of the model are syncronized.
        /// </summary>
        public virtual bool HasSynchronization
        {
            get { return false; }
        }

        /// <summary>
        /// Whether or not this explorer item is flashing.
        /// (Flash signalling is currently only supported for Widgets, now.)
        /// </summary>
        public virtual bool IsFlashing
        {
            get { return _isFlashing; }
            set
            {
                if (value != _isFlashing)
                {
                    _isFlashing = value;

                    NotifyOfPropertyChange(() => IsFlashing);
                }
            }
        }

        /// <summary>
        /// Is the device locked down (or otherwise protected from being changed?)
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return _isLocked;
            }
            set
            {
                if (value != _isLocked)
                {
                    _isLocked = value;
                    NotifyOfPropertyChange(() => IsLocked);
                    // IconBrush is raised too because the lock state can change which icon a
                    // derived class shows.
                    NotifyOfPropertyChange(() => IconBrush);
                }
            }
        }

        /// <summary>
        /// The icon cache object. This never needs to change over the lifetime
        /// of an application, so it is static. It is never garbage collected.
        /// </summary>
        protected static readonly ExplorerIconCache _brushCache = new ExplorerIconCache(LOCKED_ICON_INDEX + 1);

        /// <summary>
        /// Returns the icon overlay for the device or object based on IconIndex.
        /// </summary>
        public virtual Brush IconBrush
        {
            get
            {
                return _brushCache[IconIndex];
            }
        }

        /// <summary>
        /// Determines if the icon should be shown at all. Container must override this to return
        /// False to disable showing the icon.
        /// </summary>
        public virtual bool HasIcon
        {
            get { return true; }
        }

        /// <summary>
        /// Whether or not this explorer item has darker text.
        /// </summary>
        public virtual bool HasDarkerText
        {
            get { return false; } // derived classes can override.
        }

        /// <summary>
        /// Determines the model attached to this explorer item.
        /// </summary>
        public object Model
        {
            get { return _model; }
        }

        /// <summary>
        /// Returns the icon index, to be used by Icon.cs and related. May be
        /// overridden by derived classes.
        /// </summary>
        public virtual int IconIndex
        {
            get { return DEFAULT_ICON_INDEX; }
        }

        /// <summary>
        /// Returns the dimensions of the icon (width or height). This is 
        /// necessary because icons may be overridden to 32x32.
        /// </summary>
        public virtual int IconDimensions
        {
            get { return 0; }
        }

        /// <summary>
        /// Determines whether or not the Children property is sorted, or simply remains in the order they are added
        /// in.
        /// </summary>
        public virtual bool AreChildrenSorted
        {
            get { return true; }
        }

		/// <summary>
		/// Determines whether or not this explorer item passes the given filter.
		/// </summary>
		public abstract bool IsFiltered( ExplorerFilter filter );

        /// <summary>
        /// Determines whether or not this explorer item can be a drag source
        /// </summary>
        public virtual bool IsDragSource
        {
            get { return false; }
        }

        /// <summary>
        /// Provides all the data objects needed by the IDragSource to properly perform a drag-and-drop.
        /// </summary>
        /// <returns>An object that represents the model of this view model.</returns>
        public virtual object ProvideDataObject()
        {
            return _model;
        }

        protected bool AnyChildrenFilteredContainer(ExplorerFilter filter)
        {
            if (Children.Any(item => item.IsFiltered(filter)))
            {
                return true;
            }
            return false;
        }

        protected bool AnyChildrenFilteredDeviceOrObject(ExplorerFilter filter)
        {
            // When objects are not being filtered, this is true with no need to look at the
            // children.
            return !filter.HasFlag(ExplorerFilter.FilterObjects) || AnyChildrenFilteredContainer(filter);
        }

        public virtual string AdditionalNameInfo
        {
            get { return String.Empty; }
            set { ;}
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ID: ");
            stringBuilder.Append(ID.ToString());
            stringBuilder.Append(" DisplayName: ");
            stringBuilder.Append(DisplayName);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Compares this explorer item to another explorer item.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            ExplorerItemViewModel<K, T> item = obj as ExplorerItemViewModel<K, T>;

            // A value that is not the same item type compares as equal instead of throwing.
            if (item == null) { return 0; }
            // Venue element keys are ordered by name, with no ID tie-break, so two items with the
            // same name compare as equal.
            if (this.ID is IVenueElementKey || item.ID is IVenueElementKey)
            {
                VENameComparer cmp = new VENameComparer();
                return cmp.Compare(this, obj);
            }
            return ID.CompareTo(item.ID);
        }

        /// <summary>
        /// Whether the display name contains the search string, or the search string is empty.
        /// </summary>
        private bool IsSearchMatched(string criteria)
        {
            return String.IsNullOrEmpty(criteria) || CompareStrings(DisplayName, criteria);
        }

        public bool NeedsFilter
        {
            get { return needsFilter; }
            set
            {
                needsFilter = value;
            }
        }
        /// <summary>
        /// The display name of this view model item.
        /// </summary>
        public abstract string DisplayName
        {
            get;
            set;
        }

        protected const int DEFAULT_ICON_INDEX = 28;
        protected const int LOCKED_ICON_INDEX = 29;
        private bool needsFilter;
        protected readonly T _model;
        protected readonly IObservableCollection<ITreeViewItem> _children;
        protected K _id;
        private IExplorer _explorerUsePropertyNotThis = null;
        protected ITreeViewItem _parent;
        protected bool _isSelected, _isExpanded, _isFlashing;
        protected bool _isLocked;
        protected bool _isAlreadyExpanded, _isMatch, _isMatched;
        protected Foundation.Interfaces.IExplorerItemLookup _explorerItemLookup
        {
            get
            {
                if (_iocBackingFieldForExplorerItemLookup == null)
                {
                    _iocBackingFieldForExplorerItemLookup = ServiceLocator.Instance.GetService<Foundation.Interfaces.IExplorerItemLookup>();
                }
                return _iocBackingFieldForExplorerItemLookup;
            }
        }
        NetworkSynchronization.NullSynchronizationViewModel _nullSyncViewModel;
        Foundation.Interfaces.IExplorerItemLookup _iocBackingFieldForExplorerItemLookup = null;
        protected abstract K CreateUniqueId();
    }
}
