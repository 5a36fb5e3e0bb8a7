/*
 * Keeps the venue's keyed element collection in step with the node aggregator and wraps structural
 * edits in undoable commands. Devices, collections and simple resizable models are registered in
 * _elements and then handed to _nodeManager. Removal runs the other way, and ElementRemoved drops
 * entries removed on the node side. Deleting a device records an UndoDelete that holds a
 * saved-state file, and its Construct rebuilds the node through InsertDevice. Moves go through
 * UndoMoveToContainer, which calls DoMoveToContainer and remembers the source. ToXml and FromXml
 * write and replay keys, parents and location hints.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Caliburn.Micro;
using EventLog;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Utilities;
using Utilities.ViewModels;
using System.Xml.Linq;

namespace Venue.Models
{
	public class VenueModel : IVenueModel, ISupportSimpleModels, IStreamXml, IExportToXml, IDisposable, IHandle<ISessionChangedMessage>
	{
		#region Undo Classes
		/// <summary>
		/// Shared base for the add, delete and paste commands. It stores what is needed to rebuild
		/// one device node from a saved state, and it keeps child commands so one undo step can
		/// cover a device and the commands attached to it. Subclasses choose the direction:
		/// Construct rebuilds the node and Destruct removes it, and each calls the abstract hook on
		/// every child.
		/// </summary>
		private abstract class UndoModifyNode : IComposite, IMemento, IDisposable, ILoadContrioServer
		{
			#region Constants

			/// <summary>
			/// Prefixes handed to NodeStateHelper.CreateStateFromNode when a node's state is saved;
			/// all three start with TEMP_PREFIX.
			/// </summary>
			public static readonly string TEMP_PREFIX = @"TALVATO_TEMP_";
			public static readonly string UNDO_DELETE_PREFIX = TEMP_PREFIX + @"UndoDelete";
			public static readonly string UNDO_ADD_PREFIX = TEMP_PREFIX + @"UndoAdd";
			public static readonly string UNDO_PASTE_PREFIX = TEMP_PREFIX + @"UndoPaste";

			#endregion

			// start of data for memento
			private object _state;
			/// <summary>
			/// _brandDll, _nodeSubclass and _nodeID are passed to CreateNodeFromState. Construct
			/// overwrites _nodeID and _key with the recreated node's address and key, so a later
			/// Destruct removes the new node.
			/// </summary>
			private Assembly _brandDll;
			private Type _nodeSubclass;
			private string _className;
			private ushort _nodeID;
			private IVenueElementKey _key;
			private List<ICommand> _children;
			/// <summary>
			/// Names the parent to reinsert into; Construct creates a fresh collection under this
			/// key when the lookup no longer finds it.
			/// </summary>
			private IVenueElementKey _containerKey;
			private System.Windows.Point _location;
			private IVenueElementLookup _venueElementLookup;
			private VenueModel _venueModel;
			/// <summary>
			/// Built from the model's node aggregator and product factory, and used by Construct to
			/// turn the saved state back into a device.
			/// </summary>
			protected NodeStateHelper _stateHelper;
			/// <summary>
			/// Captured from the live device and written back onto the recreated addressable
			/// device, so undoing a delete keeps its match status.
			/// </summary>
			protected bool _wasMatched;

			// end of data for memento
			protected UndoModifyNode(Assembly brandDll, Type nodeSubclass, string className, ushort nodeID, IVenueElementKey key, VenueModel model, IVenueElementKey containerKey, System.Windows.Point location, IVenueElementLookup venueElementLookup, object state)
			{
				_brandDll = brandDll;
				_nodeSubclass = nodeSubclass;
				_className = className;
				_nodeID = nodeID;
				_key = key;
				_containerKey = containerKey;
				_location = location;
				_state = state;
				_venueElementLookup = venueElementLookup;
				_venueModel = model;

				_stateHelper = new NodeStateHelper(model._nodeManager, model._productFactory);

				// Location and match flag are read from the element present when the command is
				// built; if the key is not found, Position is Point.Empty and _wasMatched is
				// false.
				var simpleVenueItem = _venueElementLookup.Find(key);
				Position = simpleVenueItem != null ? simpleVenueItem.LocationHint : Point.Empty;
				_wasMatched = simpleVenueItem is IAddressableDevice ? (simpleVenueItem as IAddressableDevice).IsMatched : false;
			}

			public IVenueElementKey ContainerKey
			{
				get
				{
					return _containerKey;
				}
			}

			protected ushort NodeID
			{
				get
				{
					return _nodeID;
				}
			}

			protected IVenueElementKey Key
			{
				get
				{
					return _key;
				}
			}

			protected IVenueElementLookup VenueElementLookup
			{
				get
				{
					return _venueElementLookup;
				}
			}

			/// <summary>
			/// Set only in the constructor. Construct uses it as the recreated node's LocationHint;
			/// the System.Windows.Point _location is only printed by ToString.
			/// </summary>
			protected Point Position
			{
				get; 
				private set;
			}

			/// <summary>
			/// Children are handled first, in reverse list order, and only then is this node
			/// rebuilt. This mirrors Destruct, which removes this node first and then walks the
			/// children forward.
			/// </summary>
			protected void Construct()
			{
				if (_children != null)
				{
					for (int i = _children.Count - 1; i >= 0; --i)
					{
						var c = _children[i];
						TelnetLog.Assert(c != null);
						if (c != null)
							ConstructHook(c);
					}
				}

				TelnetLog.Assert(_brandDll != null);
				// Name normalization is suspended while rebuilding, so InsertDeviceInternal does
				// not append "-1" and the node keeps its saved name unless another device already
				// holds it.
				using (new BatchProcessingSuspendAction(SuspendAction.SuspendActionType.VenueViewUpdateProcessing))
				using (new SuspendAction(SuspendAction.SuspendActionType.NameNormalization))
				{
					IVenueDevice m = null;
					// The deserialization coordinator is scoped to the creation call only and is
					// disposed before the node is inserted.
					using (DeserializationGlobalService.SetCoordinator(new DeserializationCoordinator(false)))
					{
						m = _stateHelper.CreateNodeFromState((string)GetState(), _brandDll, _nodeSubclass, _nodeID);
					}
					// If no node could be created, nothing is inserted and _key and _nodeID keep
					// their earlier values.
					if (m != null)
					{

						// The recreated node may get a new key and address, so they replace the
						// stored ones; a non-addressable device leaves _nodeID at 0.
						_nodeID = 0;
						_key = m.Key;
						IAddressableDevice ad = m as IAddressableDevice;
						if (ad != null)
						{
							_nodeID = ad.Address;
							ad.IsMatched = _wasMatched;
						}

						INodeCollection parent = _venueElementLookup.Find(_containerKey) as INodeCollection;
						// When the former container no longer exists, a container of the device's
						// ContainerType is created under the saved key, so later commands that
						// refer to that key find it again.
						if (parent == null)
						{
							IBasicDeviceInfo iProductInfo = m as IBasicDeviceInfo; 
							parent = _venueModel.CreateAndAdd(iProductInfo.ContainerType, _containerKey);
						}

						m.LocationHint = Position;
						_venueModel.InsertDevice(m, parent.Key, m.LocationHint);
						TelnetLog.Assert(!string.IsNullOrEmpty(parent.Name));


						// Only layer parents get an Add message on the event aggregator here.
						if (parent is ILayer)
						{

							_venueModel._events.Publish(
								new ModelSupportMessage()
								{
									Model = m,
									Action = SurfaceAction.Add
								}, null);


						}
					}
				}
			}

			/// <summary>
			/// Runs Execute on each child in list order; UndoPaste uses it in place of Construct
			/// and Destruct.
			/// </summary>
			protected void Paste()
			{
				if (_children != null)
				{
					foreach (var c in _children)
						c.Execute();
				}
			}

			/// <summary>
			/// Removes this node through DoRemove, which drops it from _elements, removes it from
			/// the node aggregator and publishes a Delete message. It then runs the hook on each
			/// child in list order.
			/// </summary>
			protected void Destruct()
			{

				_venueModel.DoRemove(_key);

				if (_children != null)
				{
					for (int i = 0; i < _children.Count; ++i)
					{
						var c = _children[i];
						TelnetLog.Assert(c != null);
						if (c != null)
							DestructHook(c);
					}
				}
			}

			protected abstract void ConstructHook(ICommand c);
			protected abstract void DestructHook(ICommand c);

			#region IComposite Members

			/// <summary>
			/// The child list is created on first Add; Count and GetChild treat a missing list as
			/// empty.
			/// </summary>
			public void Add(ICommand child)
			{
				if (_children == null)
					_children = new List<ICommand>();
				_children.Add(child);
			}

			public bool CanAdd(ICommand child)
			{
				return false;
			}

			public void Remove(ICommand child)
			{
				if (_children == null)
					return;
				_children.Remove(child);
			}

			/// <summary>
			/// Returns null when no child was ever added; otherwise an index out of range throws
			/// from the list indexer.
			/// </summary>
			public ICommand GetChild(int i)
			{
				if (_children == null)
					return null;
				return _children[i];
			}

			public int Count
			{
				get
				{
					if (_children == null)
						return 0;
					return _children.Count;
				}
			}

			/// <summary>
			/// Swaps the first occurrence in place, keeping its position so the forward and reverse
			/// walks keep their order.
			/// </summary>
			public void Replace(ICommand childToBeReplaced, ICommand childToReplaceWith)
			{
				if (_children.Contains(childToBeReplaced))
					_children[_children.IndexOf(childToBeReplaced)] = childToReplaceWith;
			}

			#endregion

			#region IMemento Members

			/// <summary>
			/// For these commands the state is a string that CleanupState treats as a file path.
			/// </summary>
			public object GetState()
			{
				return _state;
			}

			/// <summary>
			/// The previous state file is deleted only when the new state differs, so setting the
			/// same path again keeps the file.
			/// </summary>
			public void SetState(object state)
			{
				if (!state.Equals(_state))
					CleanupState();
				_state = state;
			}

			#endregion

			/// <summary>
			/// Deletes the current state file and disposes each child that implements IDisposable;
			/// the children stay in the list.
			/// </summary>
			public void Dispose()
			{
				CleanupState();

				if (_children != null)
				{
					foreach (var c in _children)
					{
						IDisposable d = c as IDisposable;
						if (d != null)
							d.Dispose();
					}
				}
			}

			/// <summary>
			/// Only string states are treated as file paths. Delete errors, such as a file that is
			/// already gone, are swallowed, so Dispose and SetState carry on.
			/// </summary>
			private void CleanupState()
			{
				if (_state != null && _state is string)
				{
					try
					{
						File.Delete(_state as string);
					}
					catch { }
				}
			}

			/// <summary>
			/// Debug text listing the key, class name, container, location, state and each child's
			/// text.
			/// </summary>
			public override string ToString()
			{
				var str = new StringBuilder();
				str.Append(@"==== ");
				str.Append(base.ToString());
				str.AppendLine(@" ====");
				str.AppendLine(_key.ToString() + @" " + _className);
				str.AppendLine(@"container: " + _containerKey.ToString());
				str.AppendLine(@"location: " + _location.ToString());
				if (_state != null)
					str.AppendLine(@"state: " + _state.ToString());
				if (_children != null)
				{
					str.AppendLine(@"---- children ----");
					foreach (var c in _children)
						str.AppendLine(c.ToString());
				}
				return str.ToString();
			}
		}

		/// <summary>
		/// Execute deletes the device and runs Execute on its children. Unexecute undoes the
		/// children in reverse order and then rebuilds the device from the state file saved when
		/// Remove created the command.
		/// </summary>
		private class UndoDelete : UndoModifyNode, ICommand
		{
			public UndoDelete(Assembly brandDll, Type nodeSubclass, string className, ushort nodeID, IVenueElementKey key, VenueModel model, IVenueElementKey containerKey, System.Windows.Point location, IVenueElementLookup venueElementLookup, object state) :
				base(brandDll, nodeSubclass, className, nodeID, key, model, containerKey, location, venueElementLookup, state)
			{
			}

			#region ICommand Members

			public bool Execute()
			{
				// Device filling in the venue view is suspended for the whole removal, including
				// the children's Execute calls.
				using (var b = new BatchProcessingSuspendAction(SuspendAction.SuspendActionType.VenueViewDeviceFilling))
					Destruct();
				return true;
			}

			protected override void DestructHook(ICommand c)
			{
				c.Execute();
			}

			public virtual bool Unexecute()
			{
				Construct();
				return true;
			}

			protected override void ConstructHook(ICommand c)
			{
				c.Unexecute();
			}

			#endregion
		}

		/// <summary>
		/// Carries a map from names to addresses alongside the delete data; Unexecute defers to
		/// UndoDelete.
		/// </summary>
		private class UndoDeleteAlias : UndoDelete
		{
			private Dictionary<string, ushort> AliasNodeAddresses { get; set; }

			public UndoDeleteAlias(Assembly brandDll, Type nodeSubclass, string className, ushort nodeID, IVenueElementKey key, VenueModel model, IVenueElementKey containerKey, Dictionary<string, ushort> aliasNodeAddresses, System.Windows.Point location, IVenueElementLookup venueElementLookup, object state)
				: base(brandDll, nodeSubclass, className, nodeID, key, model, containerKey, location, venueElementLookup, state)
			{
				AliasNodeAddresses = aliasNodeAddresses;
			}

			public override bool Unexecute()
			{
				return base.Unexecute();
			}
		}

		/// <summary>
		/// Created without state. Execute runs Execute on the children in reverse order and then
		/// rebuilds the node. Unexecute first saves the live device to a new state file with
		/// UNDO_ADD_PREFIX, then removes it and undoes the children in list order, so a later
		/// Execute recreates it from that file.
		/// </summary>
		private class UndoAdd : UndoModifyNode, ICommand
		{
			public UndoAdd(Assembly brandDll, Type nodeSubclass, string className, ushort nodeID, IVenueElementKey key,
				VenueModel model, IVenueElementKey containerKey, IVenueElementLookup venueElementLookup, System.Windows.Point location)
				: base(brandDll, nodeSubclass, className, nodeID, key, model, containerKey, location, venueElementLookup, null)
			{
			}

			#region ICommand Members

			public bool Execute()
			{
				Construct();
				return true;
			}

			protected override void ConstructHook(ICommand c)
			{
				c.Execute();
			}

			public bool Unexecute()
			{
				var dev = VenueElementLookup.Find(Key) as IVenueDevice;
				// If the device is missing, the earlier state is kept and Destruct still runs.
				TelnetLog.Assert(dev != null);
				if (dev != null)
					SetState(NodeStateHelper.CreateStateFromNode(dev, UNDO_ADD_PREFIX));
				Destruct();
				return true;
			}

			protected override void DestructHook(ICommand c)
			{
				c.Unexecute();
			}

			#endregion
		}

		private class UndoPaste : UndoModifyNode, ICommand
		{
			public UndoPaste(Assembly brandDll, Type nodeSubclass, string className, ushort nodeID, IVenueElementKey key,
				VenueModel model, IVenueElementKey containerKey, IVenueElementLookup venueElementLookup, System.Windows.Point location) :
				base(brandDll, nodeSubclass, className, nodeID, key, model, containerKey, location, venueElementLookup, null)
			{
			}

			#region ICommand Members

			/// <summary>
			/// Paste has no construct or destruct of its own. Execute runs Execute on every child in
			/// list order, Unexecute runs Unexecute on every child in reverse order, and the hooks
			/// fail if they are ever reached.
			/// </summary>
			public bool Execute()
			{
				Paste();
				return true;
			}

			public bool Unexecute()
			{
				for (int i = Count - 1; i >= 0; --i)
				{
					var c = GetChild(i);
					if (c != null)
						c.Unexecute();
				}
				return true;
			}

			protected override void ConstructHook(ICommand c)
			{
				TelnetLog.Fail("VenueModelUndo UndoPaste");
			}

			protected override void DestructHook(ICommand c)
			{
				TelnetLog.Fail("VenueModelUndo UndoPaste");
			}

			#endregion
		}
		#endregion

		/// <summary>
		/// Moves one element into a container at a position and can move it back. The first Execute
		/// records where the element came from, using the old parent key returned by
		/// DoMoveToContainer and the old location hint. Later Executes, such as a redo, keep that
		/// first record. For a move inside one gridded container that needs room for the device, it
		/// also records that undo must reinsert a column.
		/// </summary>
		public class UndoMoveToContainer : ICommand
		{
			private VenueModel _venueModel;
			private IVenueElementKey _deviceKey;
			private IVenueElementKey _destinationKey;
			/// <summary>
			/// In gridded containers X is the column and Y the row, as ColumnCount, InsertColumn
			/// and GetKeyAtPosition use them here.
			/// </summary>
			private Point _destinationPosition;
			private IVenueElementKey _sourceKey;
			private Point _sourcePosition = Point.Empty;
			/// <summary>
			/// True when undo must insert a column before moving back and remove the emptied one
			/// afterwards.
			/// </summary>
			private bool _wereItemsShifted;

			public UndoMoveToContainer(VenueModel venueModel, IVenueElementKey deviceKey, IVenueElementKey destinationKey, Point destinationPosition)
			{
				_venueModel = venueModel;
				_deviceKey = deviceKey;
				_destinationKey = destinationKey;
				_destinationPosition = destinationPosition;
			}

			#region ICommand Members
			public bool Execute()
			{
				Point sp;
				// The shift check runs before the move, because afterwards the container layout
				// already includes the moved device.
				bool isShiftRequired = false;
				var container = _venueModel.Find(_destinationKey) as IGriddedNodeCollection;
				if (container != null)
				{
					// A drop at the column equal to ColumnCount, beyond the existing columns,
					// always counts as needing a shift.
					if(IsDestinationOnTheVeryEnd(container))
					{
						isShiftRequired = true;
					}
					else
					{
						isShiftRequired = IsVerticalShiftRequiredToAccomodateIncomingDevice(container, _destinationPosition);
					}
				}
				var key = _venueModel.DoMoveToContainer(_deviceKey, _destinationKey, _destinationPosition, out  sp);
				// Only the first Execute records the source; a redo after Unexecute leaves
				// _sourceKey and _sourcePosition as first recorded.
				if (_sourceKey == null)
				{
					_sourceKey = key;
					// Shift bookkeeping applies only when the old parent is the destination
					// itself.
					if (AreWeMovingWithinSameContainer() && isShiftRequired !=false)  
					{
						// A device taken from a column to the right of the drop column is recorded
						// one column further right. Example: taken from column 5 and dropped at
						// column 2 with a shift, _sourcePosition becomes column 6; taken from
						// column 1 and dropped at column 4, it stays column 1.
						if (sp.X > _destinationPosition.X)
						{
							_sourcePosition = new Point(sp.X + 1, sp.Y);
						}
						else
						{
							_sourcePosition = sp;
						}
						_wereItemsShifted = true;
					}
					else
					{
						_sourcePosition = sp;
						_wereItemsShifted = false;
					}
				}
				// Returns false when DoMoveToContainer returned null on the first run, for example
				// for a drop onto the spot the element already holds.
				return _sourceKey != null;
			}

			/// <summary>
			/// Width in rack units taken from the node; an element that is not an INode counts as
			/// 1.
			/// </summary>
			private double GetRackWidthFromDeviceKey(IVenueElementKey deviceKey)
			{
				var node = _venueModel.Find(deviceKey) as INode;
				var result = node != null ? node.RackWidthUnits : 1;
				return result;
			}

			private bool AreWeMovingWithinSameContainer()
			{
				// Compares against the recorded old parent key, so the answer is meaningful only
				// after _sourceKey is set.
				return _destinationKey.Equals(_sourceKey);
			}

			/// <summary>
			/// The idea here is to do soft simple prediction for what is going to happen to
			/// chosen container if we will land with a device onto it at given position.
			/// This function performs the same calculation that GriddedNodeCollection tries to do 
			/// when we will actually arrive to a destination.
			/// Basically alli it needs to tell us if incoming device will go over the rack space unit
			/// on a corresponding position.
			/// 
			/// </summary>
			private bool IsVerticalShiftRequiredToAccomodateIncomingDevice(IGriddedNodeCollection container, Point destination)
			{
				// Sums the rack widths in the destination column, skipping empty cells and the
				// incoming device itself.
				var incomingDeviceRackWidthUnits = GetRackWidthFromDeviceKey(_deviceKey);
				// let's imagine that incoming device width is bigger then rackspace unit
				int yDestination = destination.X;
				var rowCount = container.GetRowCount(yDestination);
				var deviceRackSpaceTotalWidth = incomingDeviceRackWidthUnits;
				// let's calculate total rack space width at destination position 
				for (var y = 0; y < rowCount; y++)
				{
					var otherDeviceAtCurrentPosition = container.GetKeyAtPosition(yDestination, y);
					if (otherDeviceAtCurrentPosition == null || otherDeviceAtCurrentPosition.Equals(_deviceKey))
					{
						continue;
					}

					// Another device already in the destination row means a shift is needed at
					// once.
					if (y == destination.Y)
					{
						return true;
					}
					deviceRackSpaceTotalWidth += GetRackWidthFromDeviceKey(otherDeviceAtCurrentPosition);
				}
				var result = deviceRackSpaceTotalWidth > 1;
				return result;
			}


			private bool IsDestinationOnTheVeryEnd(IGriddedNodeCollection container)
			{				
				return container.ColumnCount == _destinationPosition.X;
			}

			/// <summary>
			/// Moves the element back to the recorded parent and position, then asserts that the
			/// parent it left is the destination.
			/// </summary>
			public bool Unexecute()
			{
				Point sp;
				IVenueElementKey key;
				if (_wereItemsShifted)
				{
					// With a shift, a column is first inserted at the recorded source column to
					// give the element an empty slot. The column it vacates, reported in sp, is
					// removed afterwards.
					var dgrCollectionToChange = _venueModel.Find(_destinationKey) as IGriddedNodeCollection;
					dgrCollectionToChange.InsertColumn((ushort)_sourcePosition.X);
					key = _venueModel.DoMoveToContainer(_deviceKey, _sourceKey, _sourcePosition, out sp);
					dgrCollectionToChange.RemoveColumn((ushort)sp.X);
				}
				else
				{
					key = _venueModel.DoMoveToContainer(_deviceKey, _sourceKey, _sourcePosition, out sp);
				}
				TelnetLog.Assert(_destinationKey.Equals(key));
				// Returns false if the move back did nothing, for instance because the element
				// already sits at the recorded position.
				return key != null;
			}

			#endregion

			public override string ToString()
			{
				var item = _venueModel.Find(_deviceKey);
				var s = item != null ? item.ToString() : "item";
				return "Move " + s + " to " + _destinationPosition.ToString();
			}
		}

		/// <summary>
		/// These services are injected once. _elements maps each registered key to its venue item
		/// and is the lookup handed to the undo commands.
		/// </summary>
		protected readonly IProductFactory _productFactory;
		protected readonly INodeCollectionFactory _collectionFactory;
		protected readonly INodeWindowHelper _nodeWindowHelper;
		protected readonly INodeAggregator _nodeManager;
		protected readonly IEventAggregator _events;
		protected readonly INodeEvents _ncmEvents;
		protected readonly IExplorer _explorer;
		protected IVenueElementCollection _elements;
		private FromXmlMovedItemDelegate _fromXmlMovedItem;


		public VenueModel(IProductFactory productFactory, INodeCollectionFactory collectionFactory,
				INodeWindowHelper nodeWindowHelper, INodeAggregator nodeManager,
				IEventAggregator events, INodeEvents nodeEvents, IExplorer explorer, IVenueElementCollection elements)
		{
			// Every dependency is required; any null argument throws ArgumentException before
			// anything is subscribed.
			if (productFactory == null || collectionFactory == null || nodeWindowHelper == null || nodeManager == null || events == null || nodeEvents == null || explorer == null || elements == null)
				throw new ArgumentException(@"VenueModel constructor");

			_productFactory = productFactory;
			_collectionFactory = collectionFactory;
			_nodeWindowHelper = nodeWindowHelper;
			_nodeManager = nodeManager;
			_events = events;
			_ncmEvents = nodeEvents;
			_explorer = explorer;
			_elements = elements;

			// These handlers are removed again in Dispose. The event aggregator subscription
			// delivers ISessionChangedMessage to Handle.
			_ncmEvents.ElementRemoved += ElementRemoved;
			_ncmEvents.NodeDeviceLoadEvent += OnNodeDeviceLoadEvent;

			_events.Subscribe(this);

			// The root node is registered so keys that point at the root resolve through Find.
			if (nodeManager.Root != null)
				_elements.Add(nodeManager.Root.Key, nodeManager.Root);
		}

		#region IDisposable Members

		public void Dispose()
		{
			_ncmEvents.ElementRemoved -= ElementRemoved;
			_ncmEvents.NodeDeviceLoadEvent -= OnNodeDeviceLoadEvent;
			_events.Unsubscribe(this);
		}

		#endregion

		#region IVenueModel Members

		/// <summary>
		/// The product name is used as the device name when none is given, and duplicate names are
		/// numbered with addNumberFirst set. Initial configuration is applied before the device is
		/// registered and inserted, and only to devices that implement INeedInitialConfiguration.
		/// </summary>
		public IVenueDevice CreateAndInsertDevice(IProductInfo productInfo, IVenueElementKey parentKey = null, Point? location = null,
			ushort nodeAddr = 0, string name = null, IDeviceCreationSettings initialConfiguration = null)
		{
			bool isLogEnabled = TelnetLog.Logging(TelnetLogCategory.ProductFactory);
			if (isLogEnabled) TelnetLog.Log(TelnetLogCategory.ProductFactory, @"---> Product Factory = " + _productFactory + " <<---");
			IVenueDevice model = _productFactory.CreateProduct(name ?? productInfo.ProductName, productInfo.ProductName, nodeAddr, null);
			if (isLogEnabled) TelnetLog.Log(TelnetLogCategory.ProductFactory, @"--->> Product " + model + @" Created using ProductFactory @ CreateAndInsertDevice Method <<---");
			if (initialConfiguration != null)
			{
				ApplyInitialConfiguration(model, initialConfiguration);
			}
			InsertDeviceInternal(model, parentKey, location, true);
			return model;
		}

		private void ApplyInitialConfiguration(IVenueDevice device, IDeviceCreationSettings initialConfiguration)
		{
			INeedInitialConfiguration initializableDevice = device as INeedInitialConfiguration;
			if (initializableDevice != null)
			{
				initializableDevice.Initialize(initialConfiguration);
			}
		}

		/// <summary>
		/// Used for devices that already exist, such as ones rebuilt by undo; duplicate names are
		/// renamed without the number-first option.
		/// </summary>
		public void InsertDevice(IVenueDevice model, IVenueElementKey parentKey = null, Point? location = null)
		{
            InsertDeviceInternal(model, parentKey, location, false);
		}

        /// <summary>
        /// Only ISoundwebLondonNode devices are renamed here. The item is added to _elements before
        /// _nodeManager.InsertNode runs.
        /// </summary>
        private void InsertDeviceInternal(IVenueDevice model, IVenueElementKey parentKey, Point? location, bool addNumberFirst)
        {
            TelnetLog.Assert(!_elements.ContainsKey(model.Key));

            if (model is ISoundwebLondonNode)
            {
                var defName = model.Name;
                // IndexOf equals LastIndexOf when the name has no hyphen or exactly one. Example:
                // "Amp" becomes "Amp-1", "Amp-2" becomes "Amp-2-1", and "Amp-2-3" is left
                // unchanged. While name normalization is suspended, the name is kept as it is.
                if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.NameNormalization) &&
                    model.Name.IndexOf('-') == model.Name.LastIndexOf('-'))
                {
                    defName = model.Name + "-1";
                }

                // Only the first root device with exactly the candidate name is checked, and it
                // counts only if it is itself an ISoundwebLondonNode. In that case a unique name
                // is generated from the candidate against all registered ISoundwebLondonNode
                // names.
                var doublicate = _nodeManager.Root.AllVenueDevices.Find(x => x.Name.Equals(defName)) as ISoundwebLondonNode;

                if (doublicate != null)
                {
                    _nodeManager.ChangeElementName(model, GetUniqueName<ISoundwebLondonNode>(defName, NameFormat.Empty, addNumberFirst));
                }
                else
                {
                    _nodeManager.ChangeElementName(model, defName);
                }
            }


            // A given location overrides the model's own hint and is also passed to InsertNode.
            if (location != null)
                model.LocationHint = new Point(location.Value.X, location.Value.Y);

            AddDevice(model);

            _nodeManager.InsertNode(model, parentKey, location);
        }

		public void AddDevice(IVenueDevice model)
		{
			_elements.Add(model.Key, model);
		}

		/// <summary>
		/// Removes the key from _elements first and removes the node only if that succeeded. Unlike
		/// Remove, it records no undo command and publishes no Delete message.
		/// </summary>
		public bool RemoveAndDeleteDevice(IVenueElementKey deviceKey)
		{
			TelnetLog.Assert(_elements.ContainsKey(deviceKey));

			var removed = _elements.Remove(deviceKey);

			if (removed)
			{
				var node = _nodeManager.GetByElementKey(deviceKey) as IVenueDevice;
				if (node != null)
					_nodeManager.RemoveNode(node);

				return true;
			}

			return false;
		}

		/// <summary>
		/// With needsUndo the move goes through an UndoMoveToContainer handed to
		/// Caretaker.Instance.ExecuteAdd. Without it, DoMoveToContainer runs directly and the
		/// source point is discarded; the Add methods use this path when placing items.
		/// </summary>
		public void MoveToContainer(IVenueElementKey itemKey, IVenueElementKey parentKey, Point insertPosition, bool needsUndo = true)
		{
			if (needsUndo)
			{
				var undo = new UndoMoveToContainer(this, itemKey, parentKey, insertPosition);
				Caretaker.Instance.ExecuteAdd(undo);
			}
			else
			{
				Point throwawaySourcePoint;
				DoMoveToContainer(itemKey, parentKey, insertPosition, out throwawaySourcePoint);
			}
		}

		public void MoveToContainer(IVenueElementKey itemKey, IVenueElementKey parentKey)
		{
			var container = Find(parentKey) as INodeCollection;
			// Appends at column 0, at a row equal to the container's current item count; a key
			// that is not a collection gives (0, 0).
			MoveToContainer(itemKey, parentKey, new Point(0, container == null ? 0 : container.Count));
		}

		/// <summary>
		/// Candidates are the other registered collections of exactly the same runtime type as the
		/// adoptee's present parent, which must not be null; subclasses of that type are left out.
		/// </summary>
		public IEnumerable<INodeCollection> FindSuitableParentsForItem(IVenueItem adoptee)
		{
			var parentType = adoptee.Parent.GetType();
			var result = this._elements.Values
				.OfType<INodeCollection>()
				.Where(x => x != adoptee.Parent && x.GetType() == parentType)
				.ToList();
			return result;
		}

		#endregion


		public int MatchedDeviceCount
		{
			get
			{
				return _nodeManager.MatchedDeviceCount;
			}
		}

		/// <summary>
		/// Closes open windows for an addressable device being loaded; returns true for any node.
		/// </summary>
		private bool OnNodeDeviceLoadEvent(INode node, string Filename)
		{
            if (node is IAddressableDevice)
            {
                _nodeWindowHelper.CloseFormsAssociatedWithDevice(node as IAddressableDevice);
            }
			return true;
		}

		/// <summary>
		/// Returns the key of the element's old parent and outputs its old location hint. It
		/// returns null without moving when the element is missing, when the drop lands on its
		/// current spot in the same container, or when its parent is not a collection. If the
		/// parent is a collection but the target is not, nothing moves, yet the old parent key is
		/// still returned.
		/// </summary>
		private IVenueElementKey DoMoveToContainer(IVenueElementKey itemKey, IVenueElementKey parentKey, Point destinationPoint, out Point sourcePoint)
		{
			TelnetLog.Assert(itemKey != null && parentKey != null);
			TelnetLog.Assert(_elements.ContainsKey(itemKey));
			TelnetLog.Assert(_elements.ContainsKey(parentKey));

			sourcePoint = Point.Empty;

			var element = Find(itemKey);
			TelnetLog.Assert(element != null);

			var container = Find(parentKey);
			TelnetLog.Assert(container != null);

			if (element == null)
				return null;

			sourcePoint = element.LocationHint;

			var dc = element.Parent as INodeCollection;
			var nc = container as INodeCollection;
			if (dc != null && nc != null)
			{
				if (dc.Equals(nc)) // moving within the same container
				{
					if (sourcePoint.Equals(destinationPoint))
						return null;
				}

				_nodeManager.MoveNode(element, dc, nc, destinationPoint);
				return dc.Key;
			}

			if (dc == null)
				return null;

			return dc.Key;
		}

		public INodeCollection CreateAndAdd(DeviceContainerType type, IVenueElementKey key = null, IVenueElementKey parentKey = null, string name = null)
		{
			// The default name is the enum value's name followed by " 1".
			if (name == null)
				name = type.ToString() + @" 1";

			var collection = _collectionFactory.Create(type, name, key);

			Add(collection);

			return collection;
		}

		public INodeCollection CreateAndAdd(RoomTypes roomType, IVenueElementKey key = null)
		{
			// Create only builds the collection, and CreateAndAdd also registers it through Add;
			// floors and buildings are split the same way.
			INodeCollection result = Create(roomType, key);

			Add(result);

			return result;
		}

		public INodeCollection Create(RoomTypes roomType, IVenueElementKey key = null)
		{
			var collection = _collectionFactory.Create(roomType, "Room 1", key);
			return collection;
		}

        public IRoomCollectionModel CreateFloor(RoomTypes roomType, IVenueElementKey key = null)
        {
            var collection = _collectionFactory.CreateRoomCollection(roomType, "Floor 1", key);
            return collection;
        }

        public IBuildingModel CreateBuilding(RoomTypes type, int gridSize, IVenueElementKey key = null)
        {
            var collection = _collectionFactory.CreateBuilding(type, "Building 1",  gridSize, key);
            return collection;
        }

        public IRoomCollectionModel CreateAndAddRoomCollection(RoomTypes roomType, IVenueElementKey key = null)
		{
			var result = CreateFloor(roomType, key);

			Add(result);

			return result;
		}

		public IBuildingModel CreateAndAddBuilding(RoomTypes type, int gridSize, IVenueElementKey key = null)
		{
			var result = CreateBuilding(type, gridSize, key);

			Add(result);

			return result;
		}

		public IResizableModel Create(SimpleObjects type, int gridSize)
		{
			return _collectionFactory.Create(type, gridSize);
		}

		/// <summary>
		/// Parent and location are read before AddCollection. A collection that came with a parent
		/// is then moved into that parent at the same location, with no undo entry.
		/// </summary>
		public void Add(INodeCollection container)
		{
			TelnetLog.Assert(!_elements.ContainsKey(container.Key));
			_elements.Add(container.Key, container);

            IVenueItem parent = container.Parent;
            Point myLocation = container.LocationHint; 
            _nodeManager.AddCollection(container);
            if(parent != null)
            { 
                MoveToContainer(container.Key, parent.Key, myLocation, false); 
            } 
        }

		/// <summary>
		/// Registers a simple model; when a parent key is given, the model is moved into that
		/// parent at its own location hint, with no undo entry.
		/// </summary>
		public void Add(IResizableModel model, IVenueElementKey parentKey)
		{
			TelnetLog.Assert(!_elements.ContainsKey(model.Key));
			_elements.Add(model.Key, model);
			_nodeManager.AddSimpleItem(model);

			if (parentKey != null)
				MoveToContainer(model.Key, parentKey, model.LocationHint, false);
		}

		/// <summary>
		/// Devices are removed through an undoable UndoDelete that saves the node to a state file
		/// with UNDO_DELETE_PREFIX, along with its class, address (0 when not addressable), parent
		/// key and location. Other keyed elements are removed directly with no undo and released by
		/// the collection factory; anything else only reports a failure.
		/// </summary>
		public void Remove(IVenueElementKey key)
		{
			var element = Find(key);
			if (element == null)
				return;

			var device = element as IVenueDevice;
			if (device != null)
			{
				var assembly = Assembly.GetAssembly(device.GetType());
				TelnetLog.Assert(assembly != null);
				ushort addr = (device is IAddressableDevice ? (device as IAddressableDevice).Address : (ushort)0);
				// IsAutoCompositing is switched on only around this one ExecuteAdd call.
				Caretaker.Instance.IsAutoCompositing = true;
				Caretaker.Instance.ExecuteAdd(new UndoDelete(assembly, device.GetType(), device.ClassName, addr, device.Key, this, device.Parent != null ? device.Parent.Key : null,
					new System.Windows.Point(device.LocationHint.X, device.LocationHint.Y), _elements,
					NodeStateHelper.CreateStateFromNode(device, UndoModifyNode.UNDO_DELETE_PREFIX)));
				Caretaker.Instance.IsAutoCompositing = false;

				return;
			}

			var item = element as IHaveKey<IVenueElementKey>;
			if (item != null)
			{
				DoRemove(item.Key);
				_collectionFactory.Release(element);
				return;
			}

			TelnetLog.Fail(@"Unable to remove item from Venue.");
		}

		/// <summary>
		/// Drops the key from _elements first, then undoes the element's registration on the node
		/// side according to its kind. Destruct and Remove call it.
		/// </summary>
		private void DoRemove(IVenueElementKey key)
		{
			TelnetLog.Assert(_elements.ContainsKey(key));

			var element = Find(key);
			TelnetLog.Assert(element != null);

			_elements.Remove(key);

			var device = element as IVenueDevice;
			if (device != null)
			{
				_nodeManager.RemoveNode(device);
				_events.Publish(new ModelSupportMessage()
				{
					Model = device,
					Action = SurfaceAction.Delete
				}, null);
				return;
			}

			var container = element as INodeCollection;
			if (container != null)
			{
				if (container.Count > 0)
				{
					// Child keys are copied into a list first because each Remove may change the
					// container being walked. The children go through Remove, so each child device
					// gets its own UndoDelete.
					var keys = new List<IVenueElementKey>(from i in container.OfType<ISimpleVenueItem>() select i.Key);
					foreach (var k in keys)
						Remove(k);
				}

				_nodeManager.RemoveCollection(container);
				return;
			}

			var model = element as IResizableModel;
			if (model != null)
				_nodeManager.RemoveSimpleItem(model);
		}

		public IResizableModel FindSimpleObject(IVenueElementKey key)
		{
			return Find(key) as IResizableModel;
		}

		/// <summary>
		/// Returns the first collection, in _elements order, whose name matches exactly. When a
		/// parent is given, collections under that parent and collections with no parent both
		/// match; with no parent given, every collection is considered.
		/// </summary>
		public INodeCollection FindCollectionByName(string name, IVenueItem parent = null)
		{
			var collections = this._elements.Values.OfType<INodeCollection>();
			foreach (var c in collections)
			{
				if (parent == null || null == c.Parent || c.Parent.Equals(parent))
				{
					if (c.Name.Equals(name))
					{
						return c;
					}
				}
			}
			return null;
		}

		public IVenueItem this[IVenueElementKey key]
		{
			get
			{
				return Find(key);
			}
		}

		public IVenueItem Find(IVenueElementKey key)
		{
			return _elements.Find(key);
		}

		/// <summary>
		/// Uses one-digit numbering with the number placed first, compared against the names of
		/// every registered element of type T.
		/// </summary>
		public string GetUniqueName<T>(string root) where T : INameable
		{
			return GetUniqueName<T>(root, NameFormat.OneDigit, true);
		}

        private string GetUniqueName<T>(string root, NameFormat nameFormat, bool addNumberFirst) where T:INameable
        {
            var existingChildrenNames = (from x in _elements.Values.OfType<T>() select x.Name).ToList();
            return GenerateUniqueNameHelper.GenerateUniqueName(existingChildrenNames, root, nameFormat, addNumberFirst, null);
        }

        public override string ToString()
		{
			var str = new StringBuilder(@"VenueModel:");
			foreach (var i in _elements.Values)
				str.AppendLine(i.ToString());
			return str.ToString();
		}

		/// <summary>
		/// Re-registers the same item under a new key, and returns false without changing anything
		/// when the old key is unknown. The item's own Key property is not touched here.
		/// </summary>
		public bool ChangeElementKey(IVenueElementKey oldKey, IVenueElementKey newKey)
		{
			if (_elements.ContainsKey(oldKey))
			{
				var simpleVenueItem = _elements[oldKey];
				_elements.Remove(oldKey);
				TelnetLog.Assert(!_elements.ContainsKey(newKey));
				_elements[newKey] = simpleVenueItem;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Closes the windows of an addressable device and drops its key if still present, so a key
		/// that DoRemove already removed causes no error.
		/// </summary>
		private void ElementRemoved(IVenueItem item)
		{
            IAddressableDevice addressableDevice = item as IAddressableDevice;
            if (addressableDevice != null)
            {
                _nodeWindowHelper.CloseFormsAssociatedWithDevice(addressableDevice);
            }

			if (_elements.ContainsKey(item.Key))
				_elements.Remove(item.Key);
		}

		/// <summary>
		/// Calls to this method are compiled only into builds that define DEBUG.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		private static void ReportDebugCallStack(string function, string message)
		{
		}

		#region IStreamXml Members

		/// <summary>
		/// Simple resizable models write their full XML. All other elements, root included, write
		/// only key, parent, container type, location and size, which FromXml uses to restore
		/// placement.
		/// </summary>
		public void ToXml(XmlTextWriter w)
		{
			var venueModelXml = new XElement("VenueModel");

			foreach (var item in _elements.Values)
			{
				var simpleObject = item as IResizableModel;
				if (simpleObject != null)
				{
					venueModelXml.Add(simpleObject.ToXml());
				}
				else
				{
					WriteShellInfo(venueModelXml, item);
				}
			}

			venueModelXml.WriteTo(w);
		}

		/// <summary>
		/// Writes only shell entries for the given items, even for simple models.
		/// </summary>
		public void ExportToXml(IList<ISimpleVenueItem> elementList, XmlTextWriter w)
		{
			var venueModelXml = new XElement("VenueModel");
			foreach (var item in elementList)
			{
				WriteShellInfo(venueModelXml, item);
			}

			venueModelXml.WriteTo(w);
		}

		/// <summary>
		/// Parent is written only for an IVenueItem that has one. LocationHint is written with
		/// Point.ToString, the text that FromXml parses back.
		/// </summary>
		private static void WriteShellInfo(XElement venueModelXml, ISimpleVenueItem item)
		{
			var venueItemElement = new XElement("VenueItem");
			venueItemElement.Add(new XElement("Key", item.Key.ToXml()));
			var venueItem = item as IVenueItem;
			if (venueItem != null && venueItem.Parent != null)
			{
				venueItemElement.Add(new XElement("Parent", venueItem.Parent.Key.ToXml()));
			}
			venueItemElement.Add(new XElement("ContainerType", item.ContainerType.ToString()));
			venueItemElement.Add(new XElement("LocationHint", item.LocationHint.ToString()));
			venueItemElement.Add(new XElement("ItemWidth", item.ItemWidth.ToString()));
			venueItemElement.Add(new XElement("ItemHeight", item.ItemHeight.ToString()));
			venueModelXml.Add(venueItemElement);
		}

		public event FromXmlMovedItemDelegate FromXmlMovedItem
		{
			add
			{
				_fromXmlMovedItem += value;
			}
			remove
			{
				_fromXmlMovedItem -= value;
			}
		}

		/// <summary>
		/// Entries whose key no longer resolves under the root are skipped. An item whose saved
		/// parent is a collection other than the root is moved there with an UndoMoveToContainer;
		/// otherwise a non-collection item gets its saved location back within the root. Simple
		/// models are then recreated except on the server, and any exception is reported, logged
		/// and thrown again.
		/// </summary>
		public void FromXml(XmlTextReader r)
		{
			try
			{
                var xmlElements = XElement.Load(r);

				foreach (var venueItemElement in xmlElements.Elements("VenueItem"))
				{
					var key = venueItemElement.Element("Key");
					var venueItem = _nodeManager.Root.GetByElementKey(key);
					if (venueItem != null)
					{
						TelnetLog.Assert(_elements.ContainsKey(venueItem.Key));
						var canSetLocationHere = true;
						var parentKeyElement = venueItemElement.Element("Parent");
						if (parentKeyElement != null)
						{
							var parentVenueItem = _nodeManager.Root.GetByElementKey(parentKeyElement);
							if (parentVenueItem is INodeCollection && !parentVenueItem.Equals(_nodeManager.Root))
							{
								// Determine where the device is inside of container
								var point = parentVenueItem is ILayer
									? (venueItem as ISimpleVenueItem).LocationHint
									: GetDeviceLocationInContainer(venueItem.Key, parentVenueItem as IGriddedNodeCollection);

								// The point is the item's own hint for a layer. Otherwise it is
								// the cell the item already holds in a gridded parent, and (0, 0)
								// for a non-gridded parent or an item not found in the grid.
								var command = new UndoMoveToContainer(this, venueItem.Key, parentVenueItem.Key, point);
								Caretaker.Instance.ExecuteAdd(command);
								canSetLocationHere = false;
							}
						}

						// Collections never take their location from the file here.
						if (canSetLocationHere && !(venueItem is INodeCollection))
						{
							// The pattern matches the text that Point.ToString writes, for example
							// "{X=3,Y=5}". Groups 1 and 2 are the named X and Y groups, because
							// the pattern has no unnamed groups. Negative integers match as well.
							var regexp = new Regex("{X=(?<X>-?\\d+),Y=(?<Y>-?\\d+)}");
							var match = regexp.Match(venueItemElement.Element("LocationHint").Value);
							var xText = match.Groups[1].Value;
							var yText = match.Groups[2].Value;
							// If the text did not match, the groups are empty and int.Parse
							// throws, which ends the whole load through the catch below.
							var wouldBeLocationHint = new Point(int.Parse(xText), int.Parse(yText));

							// Only a changed location triggers MoveNode, with the root as both
							// source and target.
							if(!wouldBeLocationHint.Equals(((ISimpleVenueItem)venueItem).LocationHint))
							{
								((ISimpleVenueItem)venueItem).LocationHint = wouldBeLocationHint;
                                _nodeManager.MoveNode(venueItem, _nodeManager.Root, _nodeManager.Root, ((ISimpleVenueItem)venueItem).LocationHint); 
							}
						}
					}
				}

				if (!ApplicationState.IsServer)
					ReadSimpleModels(xmlElements);
			}
			catch (Exception e)
			{
				ExceptionTracker.Send(e);
				TeltaNexLog.Log(0, logType.Debug, logCategory.VenueModel, logPriority.Medium, DateTime.Now, "VenueModel.FromXml", e.ToString());
				throw e;
			}
		}

		/// <summary>
		/// Scans ContainerContents with the outer index as X and the inner index as Y, and returns
		/// the first cell whose item has the key. A null argument and a key that is not found both
		/// give (0, 0), which looks the same as a device at the top-left cell.
		/// </summary>
		private Point GetDeviceLocationInContainer(IVenueElementKey deviceKey, IGriddedNodeCollection container)
		{
			if (container == null || deviceKey == null)
			{
				return new Point(0, 0);
			}

			for (int i = 0; i < container.ContainerContents.Length; i++)
			{
				for (int j = 0; j < container.ContainerContents[i].Length; j++)
				{
					if (container.ContainerContents[i][j] != null && deviceKey.Equals(container.ContainerContents[i][j].Key))
						return new Point(i, j);
				}
			}

			return new Point(0, 0);
		}

		/// <summary>
		/// Reads Frame, Note, Text and Images elements in that order, so all frames come before any
		/// note. Each model is built by the collection factory and registered under the parent
		/// resolved from its ParentKey, or under none when that does not resolve. Each is then
		/// announced with an Add message.
		/// </summary>
		private void ReadSimpleModels(XElement elem)
		{
			var frames = elem.Elements("Frame");
			var notesXmls = elem.Elements("Note");
			var textXmls = elem.Elements("Text");
			var imagesXmls = elem.Elements(SimpleObjects.Images.ToString());
			var allModels = frames.Concat(notesXmls).Concat(textXmls).Concat(imagesXmls);

			foreach (var modelXml in allModels)
			{
				IResizableModel model = (IResizableModel)_collectionFactory.Create(modelXml);
				var parentElement = modelXml.Element("ParentKey");
				var parent = _nodeManager.Root.GetByElementKey(parentElement);
				Add(model, parent == null ? null : parent.Key);
				_events.Publish(new ModelSupportMessage()
				{
					Model = model,
					Action = SurfaceAction.Add
				}, null);
			}
		}
		#endregion


		#region IHandle<SessionChangedEvent> Members

		/// <summary>
		/// Refreshes the device panels whenever the session changes.
		/// </summary>
		public void Handle(ISessionChangedMessage message)
		{
			if (_nodeWindowHelper != null)
			{
				_nodeWindowHelper.UpdateDevicePanels();
			}
		}

		#endregion
	}
}
