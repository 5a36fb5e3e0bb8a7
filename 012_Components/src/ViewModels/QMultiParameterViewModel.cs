namespace Components.ViewModels
{
	// system
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Linq;
	using System.Windows;

	// foundation
	using Foundation;
	using Foundation.Interfaces;

	// storage / models
	using Storage;

	// etc
	using TELTANEX.VALRIBEX.Controls;

	// utilities
	using Utilities;

	/// <summary>
	/// QMultiParameterViewModel is the base class for query objects with multiple attached state variables
	/// but that have no corresponding model attribute that defines the contained state variables.
	/// </summary>
	public abstract class QMultiParameterViewModel : QViewModel, IQMultiParameterViewModel
	{
		/// <summary>
		/// Units used when a control has no state variables attached to it.
		/// </summary>
		protected static readonly string[] EmptyValueUnits = { string.Empty };

		/// <summary>
		/// _qMultiParameterModel
		/// </summary>
		private IQMultiParameterModel _qMultiParameterModel;

		/// <summary>
		/// _unitsSet
		/// </summary>
		protected string[] _unitsSet = EmptyValueUnits;

		/// <summary>
		/// _isMixedState
		/// </summary>
		protected bool _isMixedState = false;

		/// <summary>
		/// _isAllowed
		/// </summary>
		private bool _isAllowed = true;

		/// <summary>
		/// Holds the cached unit sets
		/// </summary>
		protected static Dictionary<eSvUnits, string[]> _unitSetCache = new Dictionary<eSvUnits, string[]>();

		/// <summary>
		/// _attachMode
		/// </summary>
		protected ControlAttachMode _attachMode = ControlAttachMode.Unattached;

		/// <summary>
		/// _overrideAlert
		/// </summary>
		protected bool _overrideAlert = false;

		/// <summary>
		/// _updateFromStorage
		/// </summary>
		protected bool _updateFromStorage = false;

		/// <summary>
		/// _isDisposed
		/// </summary>
		protected bool _isDisposed = false;

		/// <summary>
		/// _disposing
		/// </summary>
		protected bool _disposing = false;

		/// <summary>
		/// _sviService
		/// </summary>
		protected IStateVariableItemService _sviService;

		/// <summary>
		/// _clm
		/// </summary>
		protected IControlLinkManager _clm;

		/// <summary>
		/// _marshaller
		/// </summary>
		protected ISynchronizeInvoke _marshaller;

		/// <summary>
		/// _undoStore
		/// </summary>
		protected IViewModelUndoStore _undoStore;

		/// <summary>
		/// Initializes a new instance of the <see cref="QMultiParameterViewModel"/> class.
		/// </summary>
		/// <param name="model">The model.</param>
		protected QMultiParameterViewModel(IQMultiParameterModel model)
		{
			// connect to the model
			_qMultiParameterModel = model;

			// get the service references
			_sviService = ServiceLocator.Instance.GetService<IStateVariableItemService>();
			_clm = ServiceLocator.Instance.GetService<IControlLinkManager>();
			_marshaller = ServiceLocator.Instance.GetService<ISynchronizeInvoke>();
			_undoStore = ServiceLocator.Instance.GetService<IViewModelUndoStore>();

			// initialize the sv items
			foreach (var item in _qMultiParameterModel.StateVariableItems)
			{
				// Each Attach triggers a full StateVariableItemsChanged, so construction rebuilds
				// state once per item.
				Attach(item);
			}

			// push the view model the undo store
			_undoStore.Add(Key, this);
		}

		/// <summary>
		/// OnDispose
		/// </summary>
		protected override void OnDispose()
		{
			// Disposing stays true during base.OnDispose so overrides and handlers can tell
			// teardown apart from normal changes.
			_disposing = true;

			// Once the model is nulled a second dispose skips detaching; the property getters that
			// read the model throw after dispose.
			if (_qMultiParameterModel != null)
			{
				_undoStore.Remove(Key);  // purge from undo store

				if (_qMultiParameterModel.StateVariableItems != null)
				{
					// detach state variable items from model
					foreach (var sviItem in _qMultiParameterModel.StateVariableItems)
					{
						Detach(sviItem);
					}

					// Clear and null the list only after every item is detached, since Detach
					// needs each item's address to unregister from the link manager.
					_qMultiParameterModel.StateVariableItems.Clear();
					_qMultiParameterModel.StateVariableItems = null;
					_qMultiParameterModel = null;
				}

				_unitsSet = null;
			}

			base.OnDispose();
			_isDisposed = true;
			_disposing = false;
		}

		/// <summary>
		/// Gets or sets the this SV object.
		/// </summary>
		/// <value>
		/// This SV object.
		/// </value>
		[TypeConverter(typeof(QViewModelToAddressConverter))]
		[DisplayName("Addresses")]
		[Description("The addresses for the parameters attached to the control")]
		[Editor(typeof(QAddressEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Parameters")]
		public QMultiParameterViewModel ThisSVObject
		{
			get
			{
				return this;
			}
			set
			{
				// do nothing
			}
		}

		/// <summary>
		/// Gets or sets the SV items.
		/// </summary>
		/// <value>
		/// The SV items.
		/// </value>
		[Browsable(false)]
		public List<IStateVariableItem> StateVariableItems
		{
			get
			{
				return _qMultiParameterModel.StateVariableItems;
			}
			set
			{
				// Setting the list detaches and clears everything first, so a new list replaces
				// rather than merges; notification is sent once after all items are attached
				// instead of once per item.
				Detach();
				foreach (var item in value)
				{
					AttachWithoutSVItemChangedNotification(item);
				}

				StateVariableItemsChanged();
			}
		}

		/// <summary>
		/// Gets the primary SV item.
		/// </summary>
		/// <value>
		/// The primary SV item.
		/// </value>
		[Browsable(false)]
		public IStateVariableItem Primary
		{
			get
			{
				if (_qMultiParameterModel.StateVariableItems.Count > 0)
				{
					return _qMultiParameterModel.StateVariableItems[0];
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control is allowed to be altered under the current user.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is allowed; otherwise, <c>false</c>.
		/// </value>
		public bool IsAllowed
		{
			get
			{
				return _isAllowed;
			}
			set
			{
				_isAllowed = value;
				OnPropertyChanged("IsAllowed");
				// IsMixedState depends on IsAllowed, so both change notifications are raised.
				OnPropertyChanged("IsMixedState");
			}
		}

		/// <summary>
		/// Gets a value indicating whether the state variables attached to this control are in a mixed state and the value equation is Assign.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is mixed state; otherwise, <c>false</c>.
		/// </value>
		[Browsable(false)]
		public virtual bool IsMixedState
		{
			get
			{
				if (_qMultiParameterModel == null)
					return false;
				if (_qMultiParameterModel.ValueEquation != VEQSelect.Default)
					return false;

				// Mixed is only shown for the Default equation and only while the user may alter
				// the control; other equations merge values, so a difference is expected.
				return _isMixedState && _isAllowed;
			}
			protected set
			{
				if (_isMixedState != value)
				{
					_isMixedState = value;
					OnPropertyChanged("IsMixedState");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is attached.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is attached; otherwise, <c>false</c>.
		/// </value>
		[Browsable(false)]
		[DependsUponAttribute("AttachMode")]
		public bool IsAttached
		{
			get
			{
				return _attachMode == ControlAttachMode.Attached;
			}
		}

		/// <summary>
		/// Gets the attach mode.
		/// </summary>
		/// <value>
		/// The attach mode.
		/// </value>
		[Browsable(false)]
		public ControlAttachMode AttachMode
		{
			get
			{
				return _attachMode;
			}
			protected set
			{
				if (_attachMode != value)
				{
					_attachMode = value;
					OnPropertyChanged("AttachMode");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether [override alert].
		/// </summary>
		/// <value>
		/// <c>true</c> if [override alert]; otherwise, <c>false</c>.
		/// </value>
		[Browsable(false)]
		public bool OverrideAlert
		{
			get
			{
				return _overrideAlert;
			}
			set
			{
				if (_overrideAlert != value)
				{
					_overrideAlert = value;
					OnPropertyChanged("OverrideAlert");
				}
			}
		}

		/// <summary>
		/// Gets or sets the value equation.
		/// </summary>
		/// <value>
		/// The value equation.
		/// </value>
		[Description("This equation combines the attached parameter values and returns the value the control will display.")]
		[Category("Parameters")]
		[DisplayName("Value Equation")]
		[TypeConverter(typeof(EnumDescConverter))]
		public VEQSelect ValueEquation
		{
			get
			{
				return _qMultiParameterModel.ValueEquation;
			}
			set
			{
				_qMultiParameterModel.ValueEquation = value;
				OnPropertyChanged("ValueEquation");

				if (_qMultiParameterModel.StateVariableItems != null && _qMultiParameterModel.StateVariableItems.Count > 0)
				{
					// Changing the equation is reported as a units change on the primary so
					// subclasses recompute the displayed value.
					StateVariableChanged(this, Primary.SV, eSvChangeType.SvUnitsChanged);
				}
			}
		}

		/// <summary>
		/// Gets or sets the value unit.
		/// </summary>
		/// <value>
		/// The value unit.
		/// </value>
		[TypeConverter(typeof(UnitTypeConverter))]
		[Description("When specified, this determines the unit type for the control.")]
		[Category("Parameters")]
		[DisplayName("Value Units")]
		[DefaultValue(null)]
		public string ValueUnit
		{
			get
			{
				return _qMultiParameterModel.ValueUnit;
			}
			set
			{
				// A null value is stored as an empty unit.
				_qMultiParameterModel.ValueUnit = string.IsNullOrEmpty(value) ? "" : value;
				OnPropertyChanged("ValueUnit");
				ValueUnitChanged();
			}
		}

		/// <summary>
		/// Gets the key.
		/// </summary>
		/// <value>
		/// The key.
		/// </value>
		public IVenueElementKey Key
		{
			get
			{
				return _qMultiParameterModel.Key;
			}
		}

		/// <summary>
		/// Gets or sets the height of the measured.
		/// </summary>
		/// <value>
		/// The height of the measured.
		/// </value>
		[Browsable(false)]
		public double MeasuredHeight
		{
			get
			{
				return this.Size.Height;
			}
			set
			{
				this.Size = new Size(this.Size.Width, value);
			}
		}

		/// <summary>
		/// Gets or sets the width of the measured.
		/// </summary>
		/// <value>
		/// The width of the measured.
		/// </value>
		[Browsable(false)]
		public double MeasuredWidth
		{
			get
			{
				return this.Size.Width;
			}
			set
			{
				this.Size = new Size(value, this.Size.Height);
			}
		}

		/// <summary>
		/// Gets a value indicating whether calls must be marshalled to the owning thread.
		/// </summary>
		/// <value>
		///   <c>true</c> if an invoke is required; otherwise, <c>false</c>.
		/// </value>
		public bool InvokeRequired
		{
			get
			{
				return _marshaller.InvokeRequired;
			}
		}

		/// <summary>
		/// Gets a value indicating whether [disposing].
		/// </summary>
		/// <value>
		///   <c>true</c> if [disposing]; otherwise, <c>false</c>.
		/// </value>
		public bool Disposing
		{
			get
			{
				return _disposing;
			}
			set
			{
				_disposing = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is disposed.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
		/// </value>
		public bool IsDisposed
		{
			get
			{
				return _isDisposed;
			}
			set
			{
				_isDisposed = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether [is handle created].
		/// </summary>
		/// <value>
		///   <c>true</c> if [is handle created]; otherwise, <c>false</c>.
		/// </value>
		public bool IsHandleCreated
		{
			// Always true; callers checking for a handle before invoking proceed straight to the
			// marshaller.
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Invokes the specified method.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="args">The args.</param>
		/// <returns>
		/// The returned object
		/// </returns>
		public object Invoke(Delegate method, params object[] args)
		{
			return _marshaller.Invoke(method, args);
		}

		/// <summary>
		/// Begins the invoke.
		/// </summary>
		/// <param name="method">The method.</param>
		/// <param name="args">The args.</param>
		/// <returns>
		/// The async result
		/// </returns>
		public IAsyncResult BeginInvoke(Delegate method, params object[] args)
		{
			return _marshaller.BeginInvoke(method, args);
		}

		/// <summary>
		/// Called when the state variable changes.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="sv">The state variable that changed.</param>
		/// <param name="type">The type of change.</param>
		protected virtual void StateVariableChanged(object sender, IDeviceStateVariable sv, eSvChangeType type)
		{
			if (type != eSvChangeType.Dependent)
			{
				AssessControlAttachMode();
			}
		}

		/// <summary>
		/// Called when the collection of state variable items changes.
		/// </summary>
		protected virtual void StateVariableItemsChanged()
		{
			if (Primary != null && Primary.SV != null)
			{
				eSvUnits unitSet = Primary.SV.UnitsSet;
				// TryGetValue overwrites _unitsSet with null on a miss, so the next line must
				// refill it before anything reads the field.
				if (!_unitSetCache.TryGetValue(unitSet, out _unitsSet))
				{
					_unitsSet = SvConstants.Conversions.GetNames(unitSet);
					// The cache is static and shared by every instance, keyed only by the unit set
					// of the primary item.
					_unitSetCache[unitSet] = _unitsSet;
				}

				// A unit is only picked when none is set yet; an explicit ValueUnit from the user
				// or storage is kept.
				if (_unitsSet != null && _unitsSet.Length >= 1 && string.IsNullOrEmpty(_qMultiParameterModel.ValueUnit))
				{
					ValueUnit = SvConstants.Conversions[Primary.SV.UnitType].Name;
				}
			}

			// Every attached item is pushed through StateVariableChanged with SvUnitsChanged so
			// subclasses re-read units and values after any change to the item list.
			_qMultiParameterModel.StateVariableItems.ForEach(svi => StateVariableChanged(this, svi.SV, eSvChangeType.SvUnitsChanged));

			// Mixed state must be assessed before attach mode and the unit hook so subclasses see
			// current flags when ValueUnitChanged runs.
			AssessMixedState();
			AssessControlAttachMode();
			ValueUnitChanged();
		}

		/// <summary>
		/// Called when the value unit changes.
		/// </summary>
		protected virtual void ValueUnitChanged()
		{
			return;
		}

		/// <summary>
		/// Attaches the specified new state variable item.
		/// </summary>
		/// <param name="newSVI">The new state variable item.</param>
		public void Attach(IStateVariableItem newSVI)
		{
			AttachWithoutSVItemChangedNotification(newSVI);
			StateVariableItemsChanged();
		}

		/// <summary>
		/// Detaches the specified SVI.
		/// </summary>
		/// <param name="svi">The SVI.</param>
		public void Detach(IStateVariableItem svi)
		{
			svi.UnsubscribeSvChangedEvents(StateVariableChanged);
			// The link manager is unregistered per address, mirroring AddControl in attach.
			_clm.RemoveControl(svi.iAddr, this);
			svi.Detach();
		}

		/// <summary>
		/// Detaches this instance.
		/// </summary>
		public virtual void Detach()
		{
			if (_qMultiParameterModel.StateVariableItems != null && _qMultiParameterModel.StateVariableItems.Count > 0)
			{
				foreach (var item in _qMultiParameterModel.StateVariableItems)
				{
					Detach(item);
				}
			}

			if (_qMultiParameterModel.StateVariableItems != null)
			{
				_qMultiParameterModel.StateVariableItems.Clear();
			}

			// Units revert to the shared single-empty-entry array, not null, so consumers can
			// still index it.
			_unitsSet = EmptyValueUnits;
			_qMultiParameterModel.ValueUnit = "";
		}

		/// <summary>
		/// Assesses the state of the mixed.
		/// </summary>
		protected virtual void AssessMixedState()
		{
			if (_qMultiParameterModel.StateVariableItems != null && _qMultiParameterModel.StateVariableItems.Count > 0)
			{
				// if all attached sv items are attached to state variables
				if (_qMultiParameterModel.StateVariableItems.All(svi => svi.SV != null))
				{
					// Mixed means any item's UnitValue differs from the first item's; with one
					// item it is always false. If any SV is null the previous flag is left
					// unchanged.
					double primary = Primary.SV.UnitValue;

					// if any sv item UnitValue differs from primary
					IsMixedState = _qMultiParameterModel.StateVariableItems.Any(svi => svi.SV.UnitValue != primary);
				}
			}
		}

		/// <summary>
		/// Assesses the control attach mode.
		/// </summary>
		protected virtual void AssessControlAttachMode()
		{
			if (_qMultiParameterModel.StateVariableItems != null && _qMultiParameterModel.StateVariableItems.Count > 0)
			{
				// One missing SV puts the whole control in error even if the others are attached.
				AttachMode = _qMultiParameterModel.StateVariableItems.Any(svi => svi.SV == null) ?
					ControlAttachMode.InError :
					ControlAttachMode.Attached;
			}
			else
			{
				AttachMode = ControlAttachMode.Unattached;
			}
		}

		/// <summary>
		/// Calculates the value.
		/// </summary>
		/// <param name="values">The values.</param>
		/// <returns>
		/// The calculated value for the control
		/// </returns>
		protected virtual double CalculateValue(IEnumerable<double> values)
		{
			switch (_qMultiParameterModel.ValueEquation)
			{
				case VEQSelect.Min:
					// Min, Max, Average and MaxAbs throw on an empty sequence; Default returns 0
					// for empty.
					return values.Min();
				case VEQSelect.Max:
					return values.Max();
				case VEQSelect.Average:
					return values.Average();
				case VEQSelect.MaxAbs:
					// MaxAbs returns the magnitude, so a largest value of -5 and 3 yields 5, not
					// -5.
					return values.Max(val => Math.Abs(val));
				case VEQSelect.LogicAnd:
					// Logic equations treat 1.0 and above as true and return 1.0 or 0.0; All over
					// an empty sequence gives 1.0, Any gives 0.0.
					return values.All(val => val >= 1.0) ? 1.0 : 0.0;
				case VEQSelect.LogicOr:
					return values.Any(val => val >= 1.0) ? 1.0 : 0.0;
				case VEQSelect.Default:
				default:
					return values.FirstOrDefault();
			}
		}

		/// <summary>
		/// Gets the unit type.
		/// </summary>
		/// <param name="sv">The sv.</param>
		/// <returns></returns>
		protected eSvUnits GetUnitType(IDeviceStateVariable sv)
		{
			if (string.IsNullOrEmpty(_qMultiParameterModel.ValueUnit))
			{
				// With no explicit unit the primary's own unit type is used; otherwise the stored
				// name is parsed each call.
				return sv.UnitType; // default to first units flags set on SV
			}
			else
			{
				return SvConstants.Conversions.Parse(_qMultiParameterModel.ValueUnit);
			}
		}

		/// <summary>
		/// Handles the ObjectChanged event of the tracker control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="o">The o.</param>
		/// <param name="type">The type.</param>
		public void ObjectChanged(object sender, ISVParent o, ulong type)
		{
			if (_qMultiParameterModel == null)
				return;

			// 701 rebinds items whose address and object class both match the changed object.
			if (type == 701ul)
			{
				foreach (var sviItem in _qMultiParameterModel.StateVariableItems)
				{
					if (sviItem.iAddr == o.IQAddress && sviItem.ObjectClassID == o.ClassID)
					{
						AttachSVIForObjectChanged(o, sviItem);
					}
				}

				StateVariableItemsChanged();
			}
			else if (type == 703ul)
			{
				// 703 rebinds every item on the same node, regardless of object.
				foreach (var sviItem in _qMultiParameterModel.StateVariableItems)
				{
					if (sviItem.iAddr.node == o.IQAddress.node)
					{
						AttachSVIForObjectChanged(o, sviItem);
					}
				}

				StateVariableItemsChanged();
			}
			else if (type == 702ul)
			{
				foreach (var sviItem in _qMultiParameterModel.StateVariableItems)
				{
					// For 702 the sender is cast to ushort and taken as the node, so it must be a
					// boxed ushort or the cast throws.
					if (sviItem.iAddr.node == (ushort)sender && o.Address == sviItem.iAddr.Obj)
					{
						AttachSVIForObjectChanged(o, sviItem);
					}
				}

				StateVariableItemsChanged();
			}
			else if (type == 700ul || type == 4ul)
			{
				foreach (var sviItem in _qMultiParameterModel.StateVariableItems)
				{
					if (sviItem.iAddr == o.IQAddress)
					{
						sviItem.Detach();
						sviItem.UnsubscribeSvChangedEvents(StateVariableChanged);
					}
				}

				// While processing is suspended the rebuild is skipped; the control keeps stale
				// attach and mixed flags until a later notification.
				if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.Processing))
				{
					StateVariableItemsChanged();
				}
			}
		}

		/// <summary>
		/// Attaches the SVI for object changed.
		/// </summary>
		/// <param name="o">The o.</param>
		/// <param name="svi">The SVI.</param>
		private void AttachSVIForObjectChanged(ISVParent o, IStateVariableItem svi)
		{
			// Unsubscribe first so a failed lookup leaves the item unsubscribed instead of wired
			// to a stale variable.
			svi.UnsubscribeSvChangedEvents(StateVariableChanged);
			ISVParent newObj = o.INode.FindObjectByAddress(svi.iAddr);
			// If the new object lacks the svID the item stays detached and AssessControlAttachMode
			// then reports InError.
			if (newObj != null && newObj.ContainsSVID(svi.svID))
			{
				svi.Attach(newObj.GetStateVariable(svi.svID));
				svi.SubscribeSvChangedEvents(StateVariableChanged);
			}
		}

		/// <summary>
		/// Attaches the without SV item changed notification.
		/// </summary>
		/// <param name="newSVI">The new SVI.</param>
		private void AttachWithoutSVItemChangedNotification(IStateVariableItem newSVI)
		{
			// SingleOrDefault matches on address plus svID, so an item already in the model is
			// reused rather than added twice; if the model ever holds two matching items this
			// throws.
			IStateVariableItem toBeAttachedOrAlreadyInModel = _qMultiParameterModel.StateVariableItems.SingleOrDefault(item => item.iAddr == newSVI.iAddr && item.svID == newSVI.svID);

			if (toBeAttachedOrAlreadyInModel == null)
			{
				toBeAttachedOrAlreadyInModel = newSVI;
				_qMultiParameterModel.StateVariableItems.Add(toBeAttachedOrAlreadyInModel);
			}

			// Runs for both new and reused items, so attaching an item already in the model
			// subscribes and registers it again.
			toBeAttachedOrAlreadyInModel.Attach();
			toBeAttachedOrAlreadyInModel.SubscribeSvChangedEvents(StateVariableChanged);
			_clm.AddControl(toBeAttachedOrAlreadyInModel.iAddr, this);
		}
	}
}
