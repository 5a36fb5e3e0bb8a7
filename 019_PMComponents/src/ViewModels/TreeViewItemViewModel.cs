using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Foundation;
using Foundation.Extensions;


namespace PMComponents.ViewModels
{
    /// <summary>
    /// Base class for all ViewModel classes displayed by TreeViewItems.  
    /// This acts as an adapter between a raw data object and a TreeViewItem.
    /// </summary>
    public class TreeViewItemViewModel : INotifyPropertyChanged
    {
        private bool _isEnabled = true;
        #region Data

        readonly ObservableCollection<TreeViewItemViewModel> _children;
        readonly TreeViewItemViewModel _parent;
        bool _isExpanded;
        bool _isSelected;
        Visibility _visibility;

        /// <summary>
        /// A single shared placeholder. HasDummyChild compares against it by reference, so any real
        /// child never counts as the placeholder.
        /// </summary>
        static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        #endregion // Data

        #region Constructors

        /// <summary>
        /// With lazyLoadChildren, the placeholder makes the tree show an expander before any real
        /// children exist.
        /// </summary>
        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            _parent = parent;

            _children = new ObservableCollection<TreeViewItemViewModel>();

            if (lazyLoadChildren)
                _children.Add(DummyChild);
        }

        // This is used to create the DummyChild instance.
        private TreeViewItemViewModel() { }

        #endregion // Constructors

        #region Presentation Members

        #region Children

        /// <summary>
        /// Returns the logical child items of this object.
        /// </summary>
        public ObservableCollection<TreeViewItemViewModel> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// If the derived object is a child of the Model and was created using lazy load, then every time it is expanded it has a dummy child
        /// that should be removed an the real children should be added.
        /// </summary>
        public bool HasDummyChild
        {
            get
            {
                return Children.Count == 1 && Children[0] == DummyChild;
            }
        }

        #endregion // Children

        #region IsExpanded

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }

            // Even when the value is unchanged, this still walks up to the parents and checks for
            // the placeholder, so setting true again can trigger a pending load.
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }

                // Expand all the way up to the root.
                if (_isExpanded && _parent != null)
                    _parent.IsExpanded = true;

                // Lazy load the child items, if necessary.
                if (HasDummyChild)
                {
                    Children.Remove(DummyChild);
                    LoadChildren();
                }
            }
        }

        /// <summary>
        /// Expanding first loads lazy children, so the recursion then reaches the newly loaded
        /// nodes.
        /// </summary>
        public void ExpandSubTree()
        {
            IsExpanded = true;
            Children.ForEach(c => c.ExpandSubTree());
        }

        /// <summary>
        /// Collapsing does not unload children or restore the placeholder.
        /// </summary>
        public void CollapseSubTree()
        {
            IsExpanded = false;
            Children.ForEach(c => c.CollapseSubTree());
        }

        #endregion // IsExpanded

        #region IsSelected

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                if (value == _isSelected) return;
                _isSelected = value;

                OnPropertyChanged("IsSelected");
            }
        }

        #endregion // IsSelected

        #region IsEnabled
        
        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (value == _isEnabled) return;
                _isEnabled = value;

                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Enables or disables this instance of the VM and its direct children
        /// </summary>
        public void EnableSubTree(bool enable)
        {
            IsEnabled = enable;
            Children.ForEach(c => c.IsEnabled = enable);
        }

        #endregion

        #region Visibility

        /// <summary>
        /// Gets/sets whether the TreeViewItem 
        /// associated with this object is visible or not.
        /// </summary>
        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                if (value == _visibility) return;
                _visibility = value;

                OnPropertyChanged("Visibility");
            }
        }
        #endregion

        /// <summary>
        /// Ensures children items are loaded. Overriding this function allows 
        /// for lazy loading of TreeView panels. This is utilized in GroupTemplateViewModel.
        /// </summary>
        public virtual void LoadChildren()
        {
        }

        /// <summary>
        /// Returns the parent item which contains it.
        /// </summary>
        public TreeViewItemViewModel Parent
        {
            get { return _parent; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Call to update the GUI and bindings
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion // Presentation Members
    }
}
