namespace TELTANEX.VALRIBEX.Storage
{
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using Explorer.ViewModels;
    using Foundation;
    using Foundation.Interfaces;

    /// <summary>
    /// The ViewModel that all generic grouping tree nodes subclass
    /// </summary>
    public class GroupExplorerItem : ExplorerItemViewModel<System.Guid, string>
    {
        /// <summary>
        /// Holds the filter for this instance.
        /// </summary>
        private ExplorerFilter? _filter;

        /// <summary>
        /// The state machine for the application.
        /// </summary>
        protected IStateMachine _stateMachine;

        /// <summary>
        /// A list of weak references to state variables contained within the children of this group explorer item
        /// </summary>
        /// <remarks>Used for the State Variable Count column in the Nexus</remarks>
        private List<System.WeakReference> _stateVariablesInGroup = new List<System.WeakReference>();

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupExplorerItem"/> class.
        /// </summary>
        /// <param name="name">
        /// The name that should be displayed in the Gui for the user.
        /// </param>
        /// <param name="parent">
        /// The ITreeViewItem instance that should be the parent
        /// </param>
        /// <param name="stateMachine">
        /// The state machine object.
        /// </param>
        /// <param name="filter">An optional value to force the group to be seen or not</param>
        public GroupExplorerItem(string name, DeviceExplorerItem parent, IStateMachine stateMachine, ExplorerFilter ? filter = null)
            : base(name, parent)
        {
            // The state machine is only read in IsDragSource.
            _stateMachine = stateMachine;
            _filter = filter;
            // Subscribed in the constructor so children added later keep the weak-reference list
            // in step with the collection.
            this.Children.CollectionChanged += this.Children_CollectionChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupExplorerItem"/> class.
        /// </summary>
        /// <param name="name">
        /// The name that should be displayed in the Gui for the user.
        /// </param>
        /// <param name="parent">
        /// The ITreeViewItem instance that should be the parent
        /// </param>
        /// <param name="stateMachine">
        /// The state machine object.
        /// </param>
        /// <param name="filter">An optional value to force the group to be seen or not</param>
        public GroupExplorerItem(string name, ObjectExplorerItem parent, IStateMachine stateMachine, ExplorerFilter ? filter = null)
            : base(name, parent)
        {
            // Same setup as the other constructor; only the parent type differs.
            _stateMachine = stateMachine;
            _filter = filter;
            this.Children.CollectionChanged += this.Children_CollectionChanged;
        }

        /// <summary>
        /// Children collection has been added or removed
        /// </summary>
        /// <param name="sender">The collection</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removals are handled before additions so a Replace event drops the old entry before
            // adding the new one.
            if (e.OldItems != null)
            {
                // Non tree-view items in the change set are skipped.
                foreach (ITreeViewItem item in e.OldItems.OfType<ITreeViewItem>())
                {
                    this.RemoveChild(item);
                }
            }

            if (e.NewItems != null)
            {
                foreach (ITreeViewItem item in e.NewItems.OfType<ITreeViewItem>())
                {
                    this.AddChild(item);
                }
            }
        }
        
        /// <summary>
        /// Method that determines if we should be filtered out or not. We are filtered 
        /// out if we have no valid children
        /// </summary>
        /// <param name="filter">One or many filter values we're applying</param>
        /// <returns>
        /// A bool value of true if we're allowed through, false if filtered
        /// </returns>
        public override bool IsFiltered(ExplorerFilter filter)
        {
            // A fixed filter decides visibility directly, ignoring the children.
            if (_filter.HasValue)
            {
                return filter.HasFlag(_filter.Value);
            }

            // Without a fixed filter the group is shown only if at least one child passes.
            return this.AnyChildrenFilteredContainer(filter);
        }

        /// <summary>
        /// The provider required by the IDragSource interface
        /// Our base, uses our model as the data object
        /// </summary>
        /// <returns>
        /// A data packet to represent our context.
        /// </returns>
        /// <remarks>
        /// For this type of explorer item, calling provide on this object should
        /// get the list of selected objects that would be provided during a normal drag operation
        /// </remarks>
        public override object ProvideDataObject()
        {
            List<object> packet = new List<object>();
            foreach (ITreeViewItem child in this.Children)
            {
                // Every child must implement IDragSource; a child that does not causes a
                // NullReferenceException here.
                packet.Add((child as IDragSource).ProvideDataObject());
            }

            // The packet is a list of each child's own data object, so a state variable child
            // contributes a nested one-element list.
            return packet;
        }

        /// <summary>
        /// This method creates the ID for this tree view item
        /// </summary>
        /// <returns>
        /// A GUID type
        /// </returns>
        protected override System.Guid CreateUniqueId()
        {
            return System.Guid.NewGuid();
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a drag source.
        /// </summary>
        /// <value><c>true</c> if this instance is drag source; otherwise, <c>false</c>.</value>
        public override bool IsDragSource
        {
            get
            {
                // In these modes the group is draggable as soon as any child is, so a group of
                // only non-draggable children cannot be dragged.
                if (_stateMachine.IsInMode(AuxiliaryDisplay.Snapshot) ||
                    _stateMachine.IsInMode(ThirdPartyControllerModes.Active) || 
                    _stateMachine.IsInMode(ConfigureAudio.Active))
                {
                    bool dragSourceCheck = false;

                    foreach (ITreeViewItem child in this.Children)
                    {
                        // The cast throws if a child does not implement IDragSource.
                        dragSourceCheck |= ((IDragSource)child).IsDragSource;
                    }

                    return dragSourceCheck;
                }

                return base.IsDragSource;
            }
        }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public override string DisplayName
        {
            get
            {
                return _model;
            }

            // Setting the name is ignored; the label is always the model string given at
            // construction.
            set
            {
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has icon.
        /// </summary>
        /// <value><c>true</c> if this instance has icon; otherwise, <c>false</c>.</value>
        /// <example>The multiple card explorer item returns false</example>
        public override bool HasIcon
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the child to the explorer item.
        /// </summary>
        /// <param name="child">The child.</param>
        public void AddChild(ITreeViewItem child)
        {
            if (child is StateVariableExplorerItem explorerItem)
            {
                // Weak references so the list does not keep state variables alive after their
                // items go away.
                _stateVariablesInGroup.Add(new System.WeakReference(explorerItem.StateVariable));

                // Every variable in the group shares this same list instance, so any of them can
                // read the group's count.
                explorerItem.StateVariable.GroupStateVariablesWeakReferences = _stateVariablesInGroup;
            }
        }

        /// <summary>
        /// Removes the child from the explorer item.
        /// </summary>
        /// <param name="child">The child.</param>
        public void RemoveChild(ITreeViewItem child)
        {
            if (child is StateVariableExplorerItem explorerItem)
            {
                // Each removal also purges dead references, so one call can remove several
                // entries.
                var varCount = _stateVariablesInGroup.Count;

                // Iterate backward since we may need to remove multiple items
                for (int i = varCount - 1; i >= 0; i--)
                {
                    // Removes every entry pointing at this variable, including duplicates from
                    // repeated adds.
                    if (_stateVariablesInGroup[i].Target == explorerItem.StateVariable || !_stateVariablesInGroup[i].IsAlive)
                    {
                        _stateVariablesInGroup.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has darker text.
        /// It provides a hint that this node may need to have its font drawn differently from most of the 
        /// other nodes depending on the theme that is used.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has darker text; otherwise, <c>false</c>.
        /// </value>
        public override bool HasDarkerText
        {
            get
            {
                // Only the group named exactly "Cards" asks for darker text; the comparison is
                // case sensitive.
                if (_model == "Cards")
                {
                    return true;
                }

                return base.HasDarkerText;
            }
        }
    }
}
