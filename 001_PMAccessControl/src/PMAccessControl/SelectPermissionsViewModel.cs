using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PMAccessControl
{
    [Serializable]
    public class SelectPermissionsViewModel : INotifyPropertyChanged
    {

        #region CreatePermissibleResource

        /// <summary>
        /// Requires the static UserAccessPermissions and its Root to be set. The root takes the
        /// top-level list itself, so the tree and the permission lookups share the same nodes.
        /// Parent links exist only after Initialize has run.
        /// </summary>
        public static List<SelectPermissionsViewModel> CreatePermissibleResource()
        {
            SelectPermissionsViewModel root = UserAccessPermissions.Root;
            root.Children = UserAccessPermissions.Children;
            root.Initialize();

            return new List<SelectPermissionsViewModel> {root};
        }

        #endregion // CreatePermissibleResource

        #region Properties

        /// <summary>
        /// Static, so every view model uses one shared permission set.
        /// </summary>
        public static PMUserAccessPermissions UserAccessPermissions { get; set; }

        /// <summary>
        /// Set by any check-state change, including construction. It is never cleared in this
        /// class.
        /// </summary>
        public static bool IsSelectPermissionsDirty { get; set; }
        #endregion // Properties

        private SelectPermissionsViewModel _parent;
        private bool? _isChecked = false;
        /// <summary>
        /// Children must be assigned before IsChecked, because setting IsChecked propagates to
        /// children. With the default true, construction differs from the initial false and sets
        /// the dirty flag.
        /// </summary>
        public SelectPermissionsViewModel(string name, bool? isChecked = true)
        {
            this.Name = name;
            this.Children = new List<SelectPermissionsViewModel>();
            this.IsChecked = isChecked;
        }

        private void Initialize()
        {
            foreach (SelectPermissionsViewModel child in this.Children)
            {
                // Parent links are set only here. Without them a child toggle does not update its
                // parent's tri-state.
                child._parent = this;
                child.Initialize();
            }
        }

        #region Public Members

        /// <summary>
        /// Gets the child nodes of this permission.
        /// </summary>
        public List<SelectPermissionsViewModel> Children { get; private set; }

        /// <summary>
        /// Gets whether this permission is initially selected.
        /// </summary>
        public bool IsInitiallySelected { get; private set; }

        /// <summary>
        /// Gets the name of the permission.
        /// </summary>
        public string Name { get; private set; }

        #region IsChecked

        /// <summary>
        /// Gets/sets the state of the associated UI toggle (ex. CheckBox).
        /// The return value is calculated based on the check state of all
        /// child permissions.  Setting this property to true or
        /// false will cause all child permissions to have their
        /// IsChecked properties set to the same value.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// A null value is not pushed down to children. Children are updated with updateParent
        /// false, so the parent is recomputed once here and not once per child.
        /// </summary>
        void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == _isChecked)
                return;
            if (!IsSelectPermissionsDirty)
            {
                IsSelectPermissionsDirty = true;
                
            }

            _isChecked = value;

            if (updateChildren && _isChecked.HasValue)
                this.Children.ForEach(c => c.SetIsChecked(_isChecked, true, false));

            if (updateParent && _parent != null)
                _parent.VerifyCheckState();

            this.OnPropertyChanged("IsChecked");
        }

        /// <summary>
        /// All children true gives true, a mix gives null, and no children gives null. The result
        /// then propagates further up the tree.
        /// </summary>
        void VerifyCheckState()
        {
            bool? state = null;
            for (int i = 0; i < this.Children.Count; ++i)
            {
                bool? current = this.Children[i].IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            this.SetIsChecked(state, false, true);
        }

        #endregion // IsChecked
        #endregion // Public Members

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Keeps UI handlers out of the serialized permission data.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        #endregion
    }
}
