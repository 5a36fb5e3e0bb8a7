namespace TELTANEX.VALRIBEX.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Input;
    using Caliburn.Micro;
    using Explorer.ViewModels;
    using Foundation;
    using Foundation.Interfaces;
    using global::Utilities;

    /// <summary>
    /// Explorer item for the a StateVariable
    /// </summary>
    public class StateVariableExplorerItem :
        ExplorerItemViewModel<Guid, StateVariable>,
        IDoubleClickAction
    {
        /// <summary>
        /// A reference to our local state variable. This saves us a casting operation on every usage
        /// </summary>
        protected readonly StateVariable _stateVariable;

        /// <summary>
        /// The window governor provided by the view model
        /// </summary>
        protected readonly IWindowGovernor _windowGovernor;

        /// <summary>
        /// The reference to the system preferences model
        /// </summary>
        protected readonly IPreferences _preferences;

        /// <summary>
        /// Holds the state machine.
        /// </summary>
        protected readonly IStateMachine _stateMachine;

        /// <summary>
        /// Holds the third party controller data manager.
        /// </summary>
        protected IThirdPartyControllerConverter _tpcConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="StateVariableExplorerItem"/> class.
        /// Takes a governor and preferences model to allow double click action checks
        /// </summary>
        /// <param name="model">The state variable model that we represent.</param>
        /// <param name="parent">Which tree structure parent this belongs to.</param>
        /// <param name="governor">Our GUI governor.</param>
        /// <param name="preferences">The system preferences model.</param>
        /// <param name="stateMachine">State machine.</param>
        public StateVariableExplorerItem(StateVariable model, ITreeViewItem parent, 
            IWindowGovernor governor, IPreferences preferences, IStateMachine stateMachine)
            : base(model, parent)
        {
            // Model, governor, preferences and state machine are all required; the third party
            // converter is not and is fetched lazily later.
            GuardClause.Confirm(
                "StateVariableExplorerItem Constructor", model, governor, preferences, stateMachine);
            _stateMachine = stateMachine;
            _stateVariable = model;
            _windowGovernor = governor;
            _preferences = preferences;
        }

        /// <summary>
        /// Creates the unique id for this state variable.
        /// </summary>
        /// <returns>Guid type.</returns>
        /// <remarks>
        /// Left allowing duplicates because discovered info is the only place in the tree where
        /// multiple state variable items exist (the others are combo items). Sorting out duplicates when
        /// a device populates then disappears is pretty difficult.
        /// </remarks>
        protected override Guid CreateUniqueId()
        {
            // A fresh Guid per instance means two items over the same state variable never collide
            // by id; see the remarks above.
            return Guid.NewGuid();
        }

        /// <summary>
        /// Gets or sets the name - The Name of the view
        /// </summary>
        /// <value>The name of the explorer item.</value>
        public override string DisplayName
        {
            get
            {
                // Name followed by the converted ID, so two variables with the same name still
                // read differently in the tree.
                return _model.Name + " " + HexOrDecimalAddressConverter.ConvertSVID(_stateVariable.ID);
            }

            set
            {
                // Silently ignored when editing is not allowed; no change notification is raised
                // in that case.
                if (this.CanEditName)
                {
                    _model.Name = value;
                    this.NotifyOfPropertyChange(() => this.DisplayName);
                }
            }
        }

        /// <summary>
        /// Gets the icon index.
        /// </summary>
        /// <value>The explorer icon of the state variable.</value>
        public override int IconIndex
        {
            get
            {
                return (int)_model.ExplorerIcon;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a drag source.
        /// </summary>
        /// <value><c>true</c> if this instance is drag source; otherwise, <c>false</c>.</value>
        public override bool IsDragSource
        {
            get
            {
                // Snapshot mode additionally requires the variable to be presetable before it can
                // be dragged.
                if (_stateMachine.IsInMode(AuxiliaryDisplay.Snapshot))
                {
                    return IsStateVariableReadable && StateVariableHelper.SVIsPresetable(_stateVariable);
                }

                // Outside snapshot mode, readability alone decides whether the item can be
                // dragged.
                return IsStateVariableReadable;
            }
        }

        /// <summary>
        /// Gets our state variable
        /// </summary>
        /// <value>StateVariable.</value>
        /// <remarks>Used for selection count on nexus window</remarks>
        public StateVariable StateVariable
        {
            get { return _stateVariable; }
        }

        /// <summary>
        /// Provides our context object for drag and drop operation
        /// </summary>
        /// <returns>A data packet to represent our context.</returns>
        public override object ProvideDataObject()
        {
            // Wrapped in a one-element list so drop targets receive the same list shape whether
            // one or several variables are dragged.
            List<StateVariable> selectedStateVariables = new List<StateVariable> { _model };
            // The "StateVariable" format string is the key drop targets must ask for to read this
            // payload.
            var packet = new DataObject("StateVariable", selectedStateVariables);
            return packet;
        }

        /// <summary>
        /// Item passes the defined filter
        /// </summary>
        /// <param name="filter">Bitwise filter</param>
        /// <returns>True if passes the filter</returns>
        public override bool IsFiltered(ExplorerFilter filter)
        {
            // Without the StateVariable flag the item is always hidden, whatever the other flags
            // say.
            if (filter.HasFlag(ExplorerFilter.StateVariable))
            {
                // Starts as visible and each active condition can only narrow it; no later step
                // turns it back on.
                bool isFiltered = true;
                if (_model.IsDeveloperOnly)
                {
                    // Developer-only variables start hidden, and the following AND steps never
                    // restore them.
                    isFiltered = false;
                }

                if (filter.HasFlag(ExplorerFilter.SettableStateVariable))
                {
                    // Each flag check tests one bit of Flags2, and several set flags must all
                    // match together.
                    bool isSettableChecked = ((int)_model.Flags2 & 0x40) == 0x40;
                    isFiltered &= isSettableChecked;
                }

                if (filter.HasFlag(ExplorerFilter.GettableStateVariable))
                {
                    bool isGettableChecked = ((int)_model.Flags2 & 0x02) == 0x02;
                    isFiltered &= isGettableChecked;
                }

                if (filter.HasFlag(ExplorerFilter.SensorStateVariable))
                {
                    bool isSensorChecked = ((int)_model.Flags2 & 0x01) == 0x01;
                    isFiltered &= isSensorChecked;
                }

                // In snapshot mode only presetable, non-sensor variables remain.
                if (_stateMachine.IsInMode(AuxiliaryDisplay.Snapshot))
                {
                    isFiltered &= StateVariableHelper.SVIsPresetable(_model);
                    isFiltered &= !_model.IsSensor;
                }

                if (_stateMachine.IsInMode(DeviceModes.ThirdPartyController))
                {
                    // In third party controller mode the controllability check narrows the result
                    // further.
                    isFiltered &= this.IsThirdPartyControllable();
                }

                if (_stateMachine.IsInMode(ConfigureAudio.Active))
                {
                    isFiltered &= StateVariableHelper.SVIsAllowedForMediaConfiguration(_model);
                }

                // Wall controller devices are excluded outright in wall controller mode,
                // overriding every earlier check.
                if (_stateMachine.IsInMode(DeviceModes.WallController) && _model.Parent.INode is IWallControllerDevice)
                {
                    return false;
                }

                return isFiltered;
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is third party controllable].
        /// </summary>
        /// <returns><c>true</c> if [is third party controllable]; otherwise, <c>false</c>.</returns>
        private bool IsThirdPartyControllable()
        {
            // Resolved once on first use and cached; if resolution yields null it is retried on
            // the next call.
            if (_tpcConverter == null)
            {
                _tpcConverter = IoC.Get<IThirdPartyControllerConverter>();
            }

            // With no converter available the variable counts as controllable rather than being
            // hidden.
            return _tpcConverter == null || _tpcConverter.IsThirdPartyControlAllowed(_model);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is state variable writable.
        /// </summary>
        /// <value><c>true</c> if this instance is state variable writable; otherwise, <c>false</c>.</value>
        public bool IsStateVariableWritable
        {
            get
            {
                return _stateVariable.AccessControlIsWriteable;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is state variable readable.
        /// </summary>
        /// <value><c>true</c> if this instance is state variable readable; otherwise, <c>false</c>.</value>
        public bool IsStateVariableReadable
        {
            get
            {
                return _stateVariable.AccessControlIsReadable;
            }
        }

        #region IDoubleClickAction Members

        /// <summary>
        /// Helper method to open up a utilities window if the preference is checked
        /// </summary>
        /// <param name="e">Needed for the interface, not used</param>
        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            // The dialog opens only when the utilities menu preference is on; otherwise the double
            // click does nothing.
            if (_preferences.DisplayUtilitiesMenu)
            {
                _windowGovernor.ShowDialog(new StateVariableExplorerDialogViewModel(_stateVariable));
            }
        }

        /// <summary>
        /// Gets a value indicating whether the double click action
        /// should be fired even when this explorer item is not selected
        /// </summary>
        /// <value><c>true</c> if this instance can double click non selectable; otherwise, <c>false</c>.</value>
        public bool CanDoubleClickNonSelectable
        {
            get { return true; }
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Method override for comparing this item to another view collection item
        /// </summary>
        /// <param name="obj">The object with which to compare.</param>
        /// <returns>Int value indicating sort order</returns>
        public override int CompareTo(object obj)
        {
            // Items of other types fall back to the base ordering.
            if (!(obj is StateVariableExplorerItem other))
            {
                return base.CompareTo(obj);
            }

            StateVariable thisTag = this._model;
            StateVariable otherTag = other._model;
            // Only both-null falls back to the base; if just one model is null the ID comparison
            // below dereferences it.
            if ((thisTag == null) && (otherTag == null))
            {
                return base.CompareTo(obj);
            }

            // Sibling state variables sort by ascending ID.
            return thisTag.ID.CompareTo(otherTag.ID);
        }
        #endregion
    }
}
