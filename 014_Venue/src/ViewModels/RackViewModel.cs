/*
 * Presents a gridded node collection as a rack whose rows of device slots the surface can show.
 * The constructor builds one RackRowViewModel per grid column from the model's ContainerContents.
 * From then on, the grid model's item and column events keep those rows and slots in step, and
 * each handler ends by calling UpdateDeviceProperties. Drops and add commands place new devices at
 * a grid point found from the slot under the pointer. Row heights and address-sorted layouts are
 * recorded through the shared Caretaker so they can be undone, and Dispose detaches the seven grid
 * handlers the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.VELROVEL;
using TELTANEX.VALRIBEX.Storage.AVB;
using Utilities;
using Utilities.ViewModels;
using Venue.Views;

namespace Venue.ViewModels
{
	public partial class RackViewModel : ContainerPanelViewModel
	{
		/// <summary>
		/// Returned by UnitWidthStatic and so by UnitWidth, which gives the device area's width in
		/// RectangleBounds.
		/// </summary>
		private const double RACK_WIDTH_UNIT = 640.0;	// mm
		/// <summary>
		/// Added to the rack height in RectangleBounds only when
		/// ApplicationState.IsPerformanceManager is set.
		/// </summary>
		private const double RACK_LABEL_HEIGHT = 60;
		/// <summary>
		/// The constructor's model seen as a grid. Each grid column becomes one rack row, and each
		/// cell in that column becomes one slot.
		/// </summary>
		protected IGriddedNodeCollection _gridModel;
		/// <summary>
		/// Kept index-aligned with the grid's columns, so the column event handlers can index it
		/// directly with the grid's column number.
		/// </summary>
		protected BindableCollection<RackRowViewModel> _rows;

		#region Constructors
		public RackViewModel(INodeCollection model, ISurface parent, IVenueModel venueModel, IVenueViewModelFactory viewModelFactory,
							 IEventAggregator events, IIOCardDialogFactory ioCardDialogFactory, IStateMachine stateMachine, IWpfDeviceScreenManager wpfDeviceScreenManager,
							 INetworkSynchronizationVmFactory stateMachineViewModelFactory, IMasterPanelGalleryViewModel masterPanelGalleryViewModel,
							 IWindowGovernor windowGovernor, Foundation.Interfaces.Controls.IDeviceCount numericPad, IContainerPanelFactory containerPanelFactory, INodeAggregator ncm,
							 ProductInfoCollection prodInfo, IDiscoveryManager dm)
			: base(model, parent, venueModel, viewModelFactory, events, ioCardDialogFactory, stateMachine, wpfDeviceScreenManager, stateMachineViewModelFactory,
				   masterPanelGalleryViewModel, windowGovernor, numericPad, containerPanelFactory, ncm, prodInfo, dm)
		{
			// Everything below needs a gridded model, because the as-cast on the next line yields
			// null for any other type.
			TelnetLog.Assert(model is IGriddedNodeCollection);
			_gridModel = model as IGriddedNodeCollection;
			_rows = new BindableCollection<RackRowViewModel>();

			_gridModel.ItemAdded += Model_ItemAdded;
			_gridModel.ItemRemoved += Model_ItemRemoved;
			_gridModel.ItemMoved += Model_ItemMoved;
			_gridModel.ColumnInserted += Model_ColumnInserted;
			_gridModel.ColumnRemoved += Model_ColumnRemoved;
			_gridModel.RemovingColumn += Model_RemovingColumn;
			_gridModel.ColumnResized += Model_ColumnResized;

			// Example: ContainerContents with column lengths 1, 2 and 1 gives three rows holding
			// 1, 2 and 1 slots.
			for (int x = 0; x < _gridModel.ContainerContents.Length; x++)
			{
				Rows.Add(new RackRowViewModel(this, _gridModel.ContainerContents[x].Length));
				// The devices the rack holds already (a rack read from a venue file) go into their
				// slots as added ones do.
				for (int y = 0; y < _gridModel.ContainerContents[x].Length; y++)
				{
					// A slot gets the view model from _items whose key matches the grid item. If
					// no key matches, FirstOrDefault leaves the slot null.
					var item = _gridModel.GetItemAtPosition(x, y);
					if (item != null)
						Rows[x].Slots[y].Device = _items.FirstOrDefault(o => item.Key.Equals(o.Key));
				}
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Records the row's current height for undo, creates the view model and appends it at the
		/// end of _items, then puts it into the slot at [column][row].
		/// </summary>
		private void Model_ItemAdded(IVenueItem item, int column, int row)
		{
			// Run through ExecuteAdd, UndoSetColumnHeight.Execute reads the row's HeightUnits now,
			// before the new device can change it, so undo can write the old height back.
			Caretaker.Instance.ExecuteAdd(new UndoSetColumnHeight(this, column));

			var newVm = CheckCreateAndInsertViewModel(item, _items.Count) as IDeviceViewModel;
			var rvm = _rows[column];
			var slot = rvm.Slots[row];
			if (newVm != null)
			{
				var pixHeight = rvm.HeightUnits;
				var deviceHeight = newVm.RackUnits.Height;
			}
			// When the view model created for the item is not a device view model, this assigns
			// null and the slot stays empty.
			slot.Device = newVm;

			// The add can change whether the grid has empty columns, so the Remove Empty Rack
			// Spaces command must re-read CanRemoveEmptyRows.
			NotifyOfPropertyChange(() => CanRemoveEmptyRows);
			UpdateDeviceProperties();
		}

		/// <summary>
		/// The removed device is unselected and taken out of _items before it is released and
		/// disposed, so neither the selection nor the list still points to a disposed view model.
		/// </summary>
		private void Model_ItemRemoved(IVenueItem item, int column, int row)
		{
			var rvm = _rows[column];
			var slot = rvm.Slots[row];
			
			_parent.UnselectOnly(slot.Device);
			_items.Remove(slot.Device);
			TelnetLog.Assert(slot.Device != null);
			_viewModelFactory.Release(slot.Device);
			slot.Device.Dispose();
			slot.Device = null;

			// A rack left with no devices and a single row is reset to a height of 2 units.
			if (_items.Count == 0 && _rows.Count == 1)
			{
				_rows[0].HeightUnits = 2;
			}

			UpdateDeviceProperties();
			NotifyOfPropertyChange(() => CanRemoveEmptyRows);
		}

		/// <summary>
		/// Slot contents are not moved here; only the device properties are refreshed.
		/// </summary>
		private void Model_ItemMoved(int previousColumn, int previousRow, int newColumn, int newRow)
		{
			UpdateDeviceProperties();
		}

		/// <summary>
		/// The new row gets the inserted column's slot count and takes the same index, which keeps
		/// Rows aligned with the grid.
		/// </summary>
		private void Model_ColumnInserted(int index, ushort rows)
		{
			var row = new RackRowViewModel(this, rows);
			this.Rows.Insert(index, row);

			NotifyOfPropertyChange(() => CanRemoveEmptyRows);
			UpdateDeviceProperties();
		}

		/// <summary>
		/// This event comes before ColumnRemoved while the row still exists, so the height captured
		/// here is the one undo restores.
		/// </summary>
		private void Model_RemovingColumn(UInt16 index)
		{
			Caretaker.Instance.ExecuteAdd(new UndoSetColumnHeight(this, index));
		}

		private void Model_ColumnRemoved(UInt16 index)
		{
			this.Rows.RemoveAt(index);
			NotifyOfPropertyChange(() => CanRemoveEmptyRows);

			UpdateDeviceProperties();
		}

		/// <summary>
		/// Resize gives the row the grid column's new slot count.
		/// </summary>
		private void Model_ColumnResized(int index, int rows)
		{
			var rack = this.Rows[index];

			rack.Resize(rows);

			UpdateDeviceProperties();
		}
		#endregion

		#region UnDo/ReDo
		/// <summary>
		/// An undo step for one row's height. Execute only reads the current HeightUnits into
		/// _rowHeight, and Unexecute writes that value back and refreshes the devices. Both methods
		/// look the rack up by key in UndoableViewModels each time and return false when the key is
		/// absent.
		/// </summary>
		private class UndoSetColumnHeight : ICommand
		{
			private IVenueElementKey _viewModelKey;
			private int _rowIndex;
			private double _rowHeight;

			public UndoSetColumnHeight(RackViewModel viewModel, int rowIndex)
			{
				_viewModelKey = viewModel.Key;
				_rowIndex = rowIndex;
			}

			public bool Execute()
			{
				var vm = RetrieveViewModel();
				if (vm == null)
					return false;

				// If the index is past the last row, _rowHeight keeps its earlier value, which is
				// 0 on a first run.
				if (vm.Rows.Count > _rowIndex)
					_rowHeight = vm.Rows[_rowIndex].HeightUnits;
				return true;
			}

			public bool Unexecute()
			{
				var vm = RetrieveViewModel();
				if (vm == null)
					return false;

				TelnetLog.Assert((vm.Rows.Count > _rowIndex));
				if (vm.Rows.Count > _rowIndex)
				{
					vm.Rows[_rowIndex].HeightUnits = _rowHeight;
					vm.UpdateDeviceProperties();
					return true;
				}
				return false;
			}

			private RackViewModel RetrieveViewModel()
			{
				if (UndoableViewModels.ContainsKey(_viewModelKey))
					return UndoableViewModels[_viewModelKey] as RackViewModel;
				return null;
			}

			public override string ToString()
			{
				return string.Format("Set the height of row {0} of the rack to {1} units", _rowIndex, _rowHeight);
			}
		}
		#endregion

		#region Public Properties
		[Browsable(false)]
		public BindableCollection<RackRowViewModel> Rows
		{
			get { return _rows; }
		}

		/// <summary>
		/// Example: 3 columns with one of them empty and a minimum of 1 gives true; a single column
		/// gives false whatever it holds.
		/// </summary>
		[Browsable(false)]
		public bool CanRemoveEmptyRows
		{
			get
			{
				return _gridModel != null && _gridModel.HasEmptyColumns &&
					   _gridModel.ColumnCount > _gridModel.MinimumColumnCount;
			}
		}
		#endregion

		#region SurfaceItemViewModel Overrides

		[Browsable(false)]
		public override Rect RectangleBounds
		{
			// Height sums 2 × 36 for the frame, plus 60 in Performance Manager, plus HeightUnits ×
			// 58 per row. Example: two rows of 2 units give 72 + 232 = 304, or 364 in Performance
			// Manager, and the width is 640 + 72 = 712.
			get
			{
				double rackWidth = UnitWidth + FrameSize.Width * 2;    // 640 is the rack width in MM
				double rackHeight = FrameSize.Height * 2;
				if (ApplicationState.IsPerformanceManager)
					rackHeight += RACK_LABEL_HEIGHT;
				foreach (var row in _rows)
				{
					double height = row.HeightUnits * UnitHeight;
					rackHeight += height;
				}
				var r = new Rect(Location, new Size(rackWidth, rackHeight));
				return r;
			}
		}

		[Browsable(false)]
		public override Size FrameSize
		{
			get { return new Size(36, 36); }
		}

		/// <summary>
		/// The height in surface units of one rack height unit. RectangleBounds multiplies each
		/// row's HeightUnits by it.
		/// </summary>
		[Browsable(false)]
		public static double UnitHeight { get { return 58.0; } }

		/// <summary>
		/// Overridable per instance. UnitWidthStatic gives the same 640 to code that has no
		/// instance.
		/// </summary>
		[Browsable(false)]
		public virtual double UnitWidth { get { return UnitWidthStatic; } }

		[Browsable(false)]
		public static double UnitWidthStatic { get { return RACK_WIDTH_UNIT; } }

		[Browsable(false)]
		public override double RegionWidth
		{
			get
			{
				// The widest row sets the width, and a rack with no rows counts as 1. Example:
				// rows with 1 and 2 slots give 2 × LabelWidth.
				int sumUnits = _rows.Count > 0 ? _rows.Max(r => r.Slots.Count) : 1;
				double width = LabelWidth*sumUnits;
				return width;
			}
		}

		[Browsable(false)]
		public static Thickness NameLabelMargin
		{
			// Its right value, 20, is added with LabelWidth for each label to the left in
			// GetLabelPositions.
			get { return new Thickness(0, 0, 20, 0); }
		}

		public override bool IsAccessAllowed
		{
			// With no session every action is allowed; otherwise the session must allow the
			// EditVenue GUI function.
			get { return Session == null || Session.IsAllowedGuiFunction(GuiFunctionIndexes.EditVenue); }
		}
		#endregion

		#region button click handler
		public void HandlePreviewMouseDownEvent(object sender, RoutedEventArgs e)
		{
			// We should call this only for the clicked item which will have just grabbed 
			// focus by the time our handler gets a crack at it.  Calling it here for 
			// sender rather than for e.OriginalSource should be slightly more efficient.
			ButtonClicked(sender, e);
		}
		#endregion

		#region drag and drop lib handler

		#region RectangleHalf private enum
		private enum RectangleHalf
		{
			Neither,
			Upper,
			Lower
		}
		#endregion

		/// <summary>
		/// Adds the target grid point to the base add command; here that point is used only in the
		/// ToString description.
		/// </summary>
		public class UndoAddRackableDevice : UndoAddDevice
		{
			private System.Drawing.Point? _rackIndex;

			public UndoAddRackableDevice(ICollectionViewModel cvm, IProductInfo productInfo, System.Drawing.Point rackIndex, IDeviceCreationSettings configuration, ushort nodeAddr = 0)
				: base(cvm, productInfo, configuration, nodeAddr)
			{
				_rackIndex = rackIndex;
			}

			public override bool Unexecute()
			{
				return base.Unexecute();
			}

			public override string ToString()
			{
				return string.Format("Add {0} to the rack at location {1}.", _productInfo, _rackIndex);
			}
		}

		/// <summary>
		/// Free slots are the grid's total device slots minus the devices already held. Zero
		/// refuses the add without asking the base class.
		/// </summary>
		public override bool CanAdd(QuantityItem<IProductInfo> products)
		{
			var availableSlots = _gridModel.GetTotalDeviceSlots() - _items.Count;// By default only one column
			if (availableSlots == 0)
				return false;

			return base.CanAdd(products);
		}

		#region Multi-Select for IAKGNHNode

		public override bool CanCutAndCopy
		{
			get
			{
				bool HasCALLABEXDevice = false;
				// Any over an empty list already gives false, so the count check only keeps null
				// from reaching Any.
				if (_gridModel.AllVenueDevices != null && _gridModel.AllVenueDevices.Count >= 1)
					HasCALLABEXDevice = _gridModel.AllVenueDevices.Any(n => (n as IAKGNHNode) != null);

				return !HasCALLABEXDevice && base.CanCutAndCopy;
			}
		}
		#endregion

		/// <summary>
		/// Drops are ignored unless the active modes include Offline.NeverOffline. A drop goes
		/// either to the discovered-device path or to MoveOrInsertItems, and the grid point comes
		/// from the slot under the pointer or is (0, 0).
		/// </summary>
		public override void HandleDrop(DragEventArgs e)
		{
			if (!_stateMachine.ActiveModes.Contains(Offline.NeverOffline))
				return;

			var sender = e.OriginalSource as FrameworkElement;
			if (sender != null)
			{
				if (!e.Handled)
				{
					List<IMovable> movables;
					QuantityItem<IProductInfo> prod;
					TeltaNexCommon.GetDragDropInfoForRacks(out movables, out prod, e);

					// A product that fails server validation is set to null, so only dragged
					// movables, if any, are passed on.
					if (prod != null && VenueServerHelper.Instance.ValidateAndShowServerAddWarning(prod.Data.NodeClassID))
					{

					}
					else
					{
						prod = null;
					}
					if (prod != null && EthernetAVUtilities.IsAVBCompatibleDevice(prod.Data.NodeClassID))
					{
						EthernetAVUtilities.ShowAVBVenueOptions();
					}

					var devicesBeingDragged = movables != null ? movables.OfType<IVenueObject>() : null;
					var frameworkElement = sender.VisualTree().TryFindParent<RackSlotView>();
					// Devices added to bucket(on left of Performance Manager) doesn't hava a valid UI object(which populates frameworkElement above by Find method)
					// Hence we need to check for null
					System.Drawing.Point insertPoint = new System.Drawing.Point(0, 0);
					// GetInsertIndex turns the pointer position inside the slot into the grid
					// point used for the insert.
					if (frameworkElement != null)
					{
						var slot = frameworkElement.DataContext as RackSlotViewModel;
						TelnetLog.Assert(slot != null);
						var clickPoint = e.GetPosition(frameworkElement);
						insertPoint = slot.GetInsertIndex(clickPoint);
					}

					TelnetLog.Assert(!e.Handled, "RackViewModel drop event was handled too early.");

					// The list-of-objects path is used only when the drag carried neither a
					// product nor movables. Its result goes into e.Handled, so a successful add
					// skips MoveOrInsertItems.
					var dropList = e.Data.GetData(typeof(List<object>)) as List<object>;
					if (dropList != null && prod == null && movables == null)
					{
						e.Handled = HandleMultipleDiscoveredDevicesDropped(dropList, insertPoint, e);
					}

					if (!e.Handled)
						MoveOrInsertItems(e, prod, devicesBeingDragged, insertPoint);
				}
			}
		}

		/// <summary>
		/// The loop walks a copy because restricted devices are removed from droppedItems while it
		/// runs. Entries that are not discovered devices are neither removed nor added. The
		/// restriction dialog is shown once after the loop, however many devices were refused.
		/// </summary>
		public bool HandleMultipleDiscoveredDevicesDropped(List<object> droppedItems, System.Drawing.Point index, DragEventArgs e)
		{
			if (!e.Handled)
			{
				var restrictedDeviceExists = false;
				var dropItems = new List<IDiscoveredDeviceModel>();
				List<object> tempDropItems = droppedItems.ToList();
				for (var i = 0; i < tempDropItems.Count; i++)
				{
					var item = tempDropItems[i] as IDiscoveredDeviceModel;
					
					if (item != null)
					{
						if (!VenueServerHelper.Instance.ValidateAndShowServerAddWarning(item.ProductInfo.NodeClassID, false))
						{
							restrictedDeviceExists = true;
							droppedItems.Remove(tempDropItems[i]);
						}
						else
						{
							// AVB options are shown once per AVB-compatible device that passed
							// validation.
							if (EthernetAVUtilities.IsAVBCompatibleDevice(item.ProductInfo.NodeClassID))
							{
								EthernetAVUtilities.ShowAVBVenueOptions();
							}

							dropItems.Add(item);
						}
					}
				}

				if (restrictedDeviceExists)
				{
					TeltaNexCommon.ShowContrioServerAddRestrictionDialog();
				}

				// The add runs when any entry is left in droppedItems after restricted ones were
				// removed. Caretaker.Instance.IsAutoCompositing is set around it, as the other
				// multi-step changes here do.
				if (droppedItems.Count > 0)
				{
					Caretaker.Instance.IsAutoCompositing = true;
					e.Handled = AddMultipleDiscoveredDevices(e, dropItems, index);
					Caretaker.Instance.IsAutoCompositing = false;
				}
			}
			return e.Handled;
		}
		#endregion

		public override Point GetLabelPositions(ISurfaceObject child)
		{
			double labelXOffset = 0;
			double labelYOffset = 0;

			if (Rows.Count == 0)
				return new Point(labelXOffset, labelYOffset);
			// Example: a child at (2, 1) in a rack whose rows have slot height 116 gets Y = 232.
			// If slot 0 of row 2 holds another device, X = LabelWidth + 20.
			int i = 0;
			//Add height of all rows above selected device
			while (i < child.Location.X && i < Rows.Count - 1)
			{
				var selectRow = Rows[i];
				labelYOffset += selectRow.Slots[0].Size.Height;
				i++;
			}

			// The first loop stops at the last row, so a Location.X beyond the rack still resolves
			// to a row.
			RackRowViewModel labelRow = Rows[i];

			//Add height of all row slots above device
			i = 0;
			while (i < child.Location.Y)
			{
				var selectSlot = labelRow.Slots[i];
				if (selectSlot.Device != null && !selectSlot.Device.Equals(child))
				{
					labelXOffset += LabelWidth + NameLabelMargin.Right;
				}
				i++;
			}

			return new Point(labelXOffset, labelYOffset); 
		}

		/// <summary>
		/// In order to keep the Redlab reporting the correct available device count
		/// the "DoesContainerHaveSpace" method needs to be overriden in RackViewModel
		/// because since the racks hold onto their devices and rows base "Items" collection
		/// is always going to have 64 devices in it if the Adding of the devices was cancelled
		/// because "Items" always contains phantom( PassiveDeviceModel,BlankDevice) devices.
		/// The check for racks is comparing against devices only numbers
		/// </summary>
		/// <param name="numberOfDevicesBeingAdded"></param>
		/// <returns></returns>
		public override bool DoesContainerHaveSpace(int numberOfDevicesBeingAdded)
		{
			// An exact fill still counts as space: Items plus the new devices may equal
			// MAX_DEVICES.
			if (Items.Count + numberOfDevicesBeingAdded <= MAX_DEVICES)
			{
				return true;
			}

			return false;
		}

		protected override int GetMaxDevicesCount()
		{
			return MAX_DEVICES;
		}

		protected override int GetAcceptableCount()
		{
			// Goes negative when Items already holds more than MAX_DEVICES.
			return MAX_DEVICES - Items.Count;
		}

		private partial class UndoSorting : ICommand
		{
			/// <summary>
			/// Used only for the rack's name in ToString; the layout work finds the rack by
			/// _viewModelKey instead.
			/// </summary>
			private RackViewModel _outerClass;
			/// <summary>
			/// The layout before the sort, cloned in the constructor, which Unexecute puts back.
			/// The field below holds the layout SortByAddress builds, which Execute applies.
			/// </summary>
			private IContainerSpaceInfo[][] _oldContainerSpaceInfos;
			private IContainerSpaceInfo[][] _newContainerSpaceInfos;
			private IGriddedNodeCollection collection;
			/// <summary>
			/// A cached clone of the first empty cell found, handed out by GetClone(key) when a key
			/// matches no cell.
			/// </summary>
			private IContainerSpaceInfo _emptyContainerSpaceInfo;
			private IVenueElementKey _viewModelKey;

			public UndoSorting(RackViewModel outerClass, bool isAscending)
			{
				_outerClass = outerClass;
				_viewModelKey = outerClass.Key;
				collection = outerClass._gridModel;
				// The old layout is cloned before SortByAddress runs, and SortByAddress clones its
				// cells from this same grid.
				_oldContainerSpaceInfos = GetClone(collection.ContainerContents);
				SortByAddress(isAscending);
				// The caretaker records this command without running it, so the sort is applied here.
				Execute();
			}

			public bool Execute()
			{
				return ApplyLayout(_newContainerSpaceInfos);
			}

			public bool Unexecute()
			{
				return ApplyLayout(_oldContainerSpaceInfos);
			}

			/// <summary>
			/// Puts a copy of the layout into the rack's grid and builds the rack's rows again from
			/// it: each device view model goes into the slot of its cell and its model's place
			/// follows the cell.
			/// </summary>
			private bool ApplyLayout(IContainerSpaceInfo[][] layout)
			{
				var vm = RetrieveViewModel();
				if (vm == null)
					return false;

				collection = vm._gridModel;
				// The grid gets a fresh clone each time, so repeated undo and redo never hand it
				// the stored layout's own cells.
				collection.ContainerContents = GetClone(layout);
				// The rows are rebuilt from scratch here rather than through the grid's column
				// events.
				vm._rows.Clear();
				for (int column = 0; column < layout.Length; column++)
				{
					var row = new RackRowViewModel(vm, layout[column].Length);
					vm._rows.Add(row);
					for (int slot = 0; slot < layout[column].Length; slot++)
					{
						var item = collection.GetItemAtPosition(column, slot);
						if (item == null)
							continue;
						item.LocationHint = new System.Drawing.Point(column, slot);
						row.Slots[slot].Device = vm._items.FirstOrDefault(o => item.Key.Equals(o.Key));
					}
				}

				vm.NotifyOfPropertyChange(() => vm.CanRemoveEmptyRows);
				vm.UpdateDeviceProperties();
				return true;
			}

			public override string ToString()
			{
				return string.Format("Sort the devices of rack {0} by address", _outerClass.Name);
			}

			private RackViewModel RetrieveViewModel()
			{
				if (UndoableViewModels.ContainsKey(_viewModelKey))
					return UndoableViewModels[_viewModelKey] as RackViewModel;
				return null;
			}

			/// <summary>
			/// Devices come in ID order, or in reverse for descending. Blank and passive devices
			/// are appended in collection order when the ordered list is shorter than the
			/// collection. Each entry starts a new column. A device whose RackWidthUnits is not 1.0
			/// shares its column with the next device if that one is also not 1.0; otherwise the
			/// second cell of its column is left empty.
			/// </summary>
			private void SortByAddress(bool isAscending)
			{
				var venueItemlist = new List<IVenueItem>();
				var items = (isAscending) ? collection.IDOrderedCollection : collection.IdReverseOrderedCollection;
				venueItemlist.AddRange(items.OfType<IVenueItem>());
				if (venueItemlist.Count < collection.Collection.Count)
				{
					foreach (var item in collection.Collection)
					{
						IVenueItem venueItem = item as IVenueItem;
						if (venueItem != null && (item is IBlankDevice || item is IPassiveDeviceModel))
						{
							venueItemlist.Add(venueItem);
						}
					}
				}

				int columnIndex = 0;
				Dictionary<int, List<IVenueElementKey>> dic = new Dictionary<int, List<IVenueElementKey>>();

				// Example: A(1.0), B(0.5), C(0.5), D(0.5) gives the columns [A], [B, C] and [D,
				// null]. The i++ before continue skips C, and the loop header still advances
				// columnIndex.
				for (int i = 0; i < venueItemlist.Count; columnIndex++, i++)
				{
					var currentVenueItem = venueItemlist[i];
					var basicDeviceInfo = currentVenueItem as IBasicDeviceInfo;
					{
						dic.Add(columnIndex, new List<IVenueElementKey>());
						dic[columnIndex].Add(currentVenueItem.Key);
						if (basicDeviceInfo != null)
						{
							if (basicDeviceInfo.RackWidthUnits != 1.0)
							{
								if (i + 1 < venueItemlist.Count)
								{
									var nextVenueItem = venueItemlist[i + 1];
									var nextBasicDeviceInfo = nextVenueItem as IBasicDeviceInfo;
									if (nextBasicDeviceInfo != null)
									{
										if (nextBasicDeviceInfo.RackWidthUnits != 1.0)
										{
											dic[columnIndex].Add(nextVenueItem.Key);
											i++;
											continue;
										}
									}
									dic[columnIndex].Add(null);
								}
								else
								{
									dic[columnIndex].Add(null);
								}
							}
						}
					}
				}

				// Each column becomes an array of one or two cells, cloned from the grid cell
				// holding each key; a null key yields an empty cell.
				_newContainerSpaceInfos = new IContainerSpaceInfo[dic.Count][];
				for (int i = 0; i < dic.Count; i++)
				{
					var devicesInRack = dic[i].Count;
					_newContainerSpaceInfos[i] = new IContainerSpaceInfo[devicesInRack];
					_newContainerSpaceInfos[i][0] = GetClone(dic[i][0]);
					if (devicesInRack > 1)
						_newContainerSpaceInfos[i][1] = GetClone(dic[i][1]);
				}
			}

			/// <summary>
			/// Returns a clone of the cell whose key matches. Otherwise it returns a clone of the
			/// cached empty cell. If none is cached yet, it caches a clone of the first empty cell
			/// and returns that cached instance itself. It returns null when the grid has no empty
			/// cell.
			/// </summary>
			private IContainerSpaceInfo GetClone(IVenueElementKey key)
			{
				IContainerSpaceInfo containerSpaceInfo;
				foreach (var space in collection.ContainerContents)
				{
					foreach (var registeredLocation in space)
					{
						if (registeredLocation.Key != null)
							if (registeredLocation.Key.Equals(key))
							{
								containerSpaceInfo = registeredLocation.Clone() as IContainerSpaceInfo;
								return containerSpaceInfo;
							}
					}
				}
				if (_emptyContainerSpaceInfo != null)
				{
					return _emptyContainerSpaceInfo.Clone() as IContainerSpaceInfo;
				}
				foreach (var space in collection.ContainerContents)
				{
					foreach (var registeredLocation in space)
					{
						if (registeredLocation.Key == null)
						{
							if (_emptyContainerSpaceInfo == null)
								_emptyContainerSpaceInfo = registeredLocation.Clone() as IContainerSpaceInfo;
							containerSpaceInfo = _emptyContainerSpaceInfo;
							return containerSpaceInfo;
						}
					}
				}
				return null;
			}

			private IContainerSpaceInfo GetClone(IContainerSpaceInfo containerSpaceInfo)
			{
				if (containerSpaceInfo != null)
				{
					return containerSpaceInfo.Clone() as IContainerSpaceInfo;
				}
				return null;
			}

			/// <summary>
			/// Only the first two cells of each column are copied, which matches the one- or
			/// two-cell columns SortByAddress builds.
			/// </summary>
			private IContainerSpaceInfo[][] GetClone(IContainerSpaceInfo[][] containerSpaceInfos)
			{
				IContainerSpaceInfo[][] clone = new IContainerSpaceInfo[containerSpaceInfos.Length][];
				for (int i = 0; i < containerSpaceInfos.Length; i++)
				{
					int span = containerSpaceInfos[i].Count(); ;
					clone[i] = new IContainerSpaceInfo[span];
					clone[i][0] = GetClone(containerSpaceInfos[i][0]);
					if (span > 1)
					{
						clone[i][1] = GetClone(containerSpaceInfos[i][1]);
					}
				}
				return clone;
			}
		}

		protected override void SetupContextMenu()
		{
			base.SetupContextMenu();

			// Add option to remove empty rack space
			_contextMenuItems.Add(new SeparatorViewModel());

			var cmd = new MenuItemViewModel("Remove Empty Rack Spaces");
			// The menu item stays disabled while CanRemoveEmptyRows is false.
			cmd.Command = new RelayCommand(o => RemoveEmptyRows(), o => CanRemoveEmptyRows);
			_contextMenuItems.Add(cmd);
		}

		#region Empty Column Removal
		public void RemoveEmptyRows()
		{
			Caretaker.Instance.IsAutoCompositing = true;
			// The grid's column events then remove the rows. Each RemovingColumn records an undo
			// height step, all with auto-compositing on.
			_gridModel.RemoveEmptyColumns(false);
			
			if (_items.Count == 0)
			{
				// With no devices left, row 0 returns to the empty-rack height of 2 units.
				_rows[0].HeightUnits = 2.0;
			}
			Caretaker.Instance.IsAutoCompositing = false;
		}
		#endregion

		#region Add Panel

		protected override IVenueDevice ExecuteAddDevice(IProductInfo productInfo, System.Drawing.Point? index, IDeviceCreationSettings configuration, ushort nodeAddr = 0)
		{
			// The insert position is required: index.Value below throws when it is missing.
			TelnetLog.Assert(index.HasValue, "dropPoint cannot be null");

			var cmd = new UndoAddRackableDevice(this, productInfo, index.Value, configuration, nodeAddr);

			try
			{
				Caretaker.Instance.IsAutoCompositing = true;
				Caretaker.Instance.ExecuteAdd(cmd);
			}
			catch (Exception e)
			{
				// Failures are reported and rethrown, and the finally block still turns
				// auto-compositing off.
				ExceptionTracker.Send(e);
				throw;
			}
			finally
			{
				Caretaker.Instance.IsAutoCompositing = false;
			}

			// DeviceAdded is what the command produced while it ran.
			return cmd.DeviceAdded;
		}
		#endregion

		#region Right Click Menu

		protected override void UpdateRightClickContextMenu()
		{
			MenuItem menu = _rightClickDragContextMenu.Items[0] as MenuItem;
			if (menu != null)
			{
				if (menu != null)
				{
					// The first menu item is disabled only when exactly one device slot remains.
					// Example: 0 or 2 remaining keep it enabled.
					menu.IsEnabled = ((MAX_DEVICES - Items.Count) != 1);
				}
			}
		}

		protected override void OnAddMultiple()
		{
			// The pad's maximum is the remaining capacity. The dialog is modal, and its Count is
			// then added as new devices.
			_numericPadViewModel.MaxCount = MAX_DEVICES - Items.Count;
			_windowGovernor.ShowDialog(_numericPadViewModel);

			AddDevicesFromRightClickContextMenu(_numericPadViewModel.Count);
		}
		#endregion

		#region Dispose

		public override void Dispose()
		{
			if (_gridModel != null)
			{
				// These unsubscriptions mirror the constructor's subscriptions one for one, so the
				// disposed view model no longer reacts to grid changes.
				_gridModel.ItemAdded -= Model_ItemAdded;
				_gridModel.ItemRemoved -= Model_ItemRemoved;
				_gridModel.ItemMoved -= Model_ItemMoved;
				_gridModel.ColumnInserted -= Model_ColumnInserted;
				_gridModel.ColumnRemoved -= Model_ColumnRemoved;
				_gridModel.RemovingColumn -= Model_RemovingColumn;
				_gridModel.ColumnResized -= Model_ColumnResized;
			}

			base.Dispose();
		}

		#endregion

		#region AutoRackLayOut
		public void SortDevices(bool isAssending = true)
		{

			// Constructing UndoSorting already applies the sort, and Caretaker.Instance.Add then
			// records it for undo. A false argument sorts by reverse ID order.
			Caretaker.Instance.IsAutoCompositing = true;
			Caretaker.Instance.Add(new UndoSorting(this, isAssending));
			Caretaker.Instance.IsAutoCompositing = false;
		}
		#endregion
	}
}
