namespace TELTANEX.VALRIBEX.Storage
{
    using System;
    using Foundation;
    using Foundation.Interfaces;
    using global::Utilities;

    /// <summary>
    /// Explorer item for the functional state variables (readable/writable, not sensor)
    /// </summary>
    public class FunctionStateVariableExplorerItem :
        StateVariableExplorerItem,
        IFunctionStateVariableExplorerItem,
        IComparable
    {
        /// <summary>
        /// Holds our value for sorting, default to -1
        /// </summary>
        private int _sortPriority;

        /// <summary>
        /// Holds our flag value to tell us if children are alphabetized
        /// </summary>
        private bool _areChildrenSorted;

        /// <summary>
        /// A string comparer variable
        /// </summary>
        private AlphaNumericStringComparer _stringComparer = new AlphaNumericStringComparer();

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionStateVariableExplorerItem"/> class.
        /// </summary>
        /// <param name="model">The state variable model that we represent.</param>
        /// <param name="parent">Which tree structure parent this belongs to.</param>
        /// <param name="governor">Our GUI governor.</param>
        /// <param name="preferences">The system preferences model.</param>
        /// <param name="stateMachine">State machine.</param>
        public FunctionStateVariableExplorerItem(FunctionStateVariable model, ITreeViewItem parent, IWindowGovernor governor, IPreferences preferences, IStateMachine stateMachine)
            : base(model, parent, governor, preferences, stateMachine)
        {
            // -1 marks the priority as unset until SetSortPriority is called.
            _sortPriority = -1;
            // Children stay in their insertion order until SetAreChildrenSorted(true) is called.
            _areChildrenSorted = false;
        }

        /// <summary>
        /// Gets or sets the name - the name of the state variable
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Unlike the base item, the label carries only the name and no converted ID.
                return _model.Name;
            }

            set
            {
                if (this.CanEditName)
                {
                    _model.Name = value;
                    this.NotifyOfPropertyChange(() => this.DisplayName);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the children are sorted
        /// </summary>
        public override bool AreChildrenSorted
        {
            get { return _areChildrenSorted; }
        }

        #region IComparable Members

        /// <summary>
        /// Method override for comparing this item to another view collection item
        /// </summary>
        /// <param name="obj">The object with which to compare.</param>
        /// <returns>Int value indicating sort order</returns>
        public override int CompareTo(object obj)
        {
            if (!(obj is FunctionStateVariableExplorerItem other))
            {
                return base.CompareTo(obj);
            }

            // Function items sort by name with the alphanumeric comparer, replacing the base ID
            // ordering.
            return _stringComparer.Compare(this.DisplayName, other.DisplayName);
        }
        #endregion

        #region IHaveSortPriority Members
        /// <summary>
        /// Sets the priority value used for sorting in our collection view
        /// </summary>
        /// <param name="priority">Int of priority, higher values come first</param>
        public void SetSortPriority(int priority)
        {
            // Stored only; callers re-sort the view themselves for a change to take effect.
            _sortPriority = priority;
        }

        /// <summary>
        /// Sets the value for sorting our children
        /// </summary>
        /// <param name="enableSort">True children are alphabetized</param>
        public void SetAreChildrenSorted(bool enableSort)
        {
            _areChildrenSorted = enableSort;
        }

        /// <summary>
        /// Gets the priority value for sorting our sort priority
        /// </summary>
        public int SortPriority
        {
            get { return _sortPriority; }
        }
        #endregion

        /// <summary>
        /// Method that determines of we should be filtered out or not
        /// </summary>
        /// <param name="filter">The filter values we're applying</param>
        /// <returns>A bool value of true if we're allowed through, false if filtered</returns>
        public override bool IsFiltered(ExplorerFilter filter)
        {
            // This class ID additionally requires the AdvancedState GUI right before the normal
            // filter is applied.
            if (_model.ClassID == 0xB250)
            {
                ISession currentSession = AccessControlProvider.Manager.CurrentSessionAccessor;
                // No current session grants the right, so the item is not hidden for lack of a
                // session.
                bool hasApprovedGuiFunction = currentSession == null || currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.AdvancedState);
                // The rights check runs first; without the right the base filter is never
                // evaluated.
                return hasApprovedGuiFunction && base.IsFiltered(filter);
            }

            return base.IsFiltered(filter);
        }
    }
}
