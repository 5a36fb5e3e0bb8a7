using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using Caliburn.Micro;

using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Controls;

using ControlPanels;
using PMComponents;

namespace Venue.ViewModels
{

	public class ArrayViewModel : ContainerPanelViewModel
	{
		#region Fields

		protected IGriddedNodeCollection _gridModel;
		#endregion

		#region Constructors

		public ArrayViewModel(INodeCollection model,
							  ISurface parent,
							  IVenueModel venueModel,
							  IVenueViewModelFactory viewModelFactory,
							  IEventAggregator events,
							  IIOCardDialogFactory ioCardDialogFactory,
							  IStateMachine stateMachine,
							  IWpfDeviceScreenManager wpfDeviceScreenManager,
							  INetworkSynchronizationVmFactory stateMachineViewModelFactory,
							  IMasterPanelGalleryViewModel masterPanelGalleryViewModel,
							  IWindowGovernor windowGovernor,
							  IDeviceCount numericPad,
							  IContainerPanelFactory containerPanelFactory,
							  INodeAggregator ncm,
							  ProductInfoCollection prodInfo,
							  IDiscoveryManager dm)
			: base(model,
				   parent,
				   venueModel,
				   viewModelFactory,
				   events,
				   ioCardDialogFactory,
				   stateMachine,
				   wpfDeviceScreenManager,
				   stateMachineViewModelFactory,
				   masterPanelGalleryViewModel,
				   windowGovernor,
				   numericPad,
				   containerPanelFactory,
				   ncm,
				   prodInfo,
				   dm)
		{
			// The array relies on grid operations and row-based item events, so the model is
			// expected to be a gridded collection; the null check below still guards a failed
			// cast.
			TelnetLog.Assert(model is IGriddedNodeCollection);

			_gridModel = model as IGriddedNodeCollection;

			if (_gridModel != null)
			{
				_gridModel.ItemAdded += ModelItemAdded;
				_gridModel.ItemRemoved += ModelItemRemoved;
				_gridModel.ItemMoved += ModelItemMoved;

				// A single-column grid gets a second column inserted at index 0 on construction,
				// so an array is never left with exactly one column.
				if (_gridModel.ColumnCount == 1)
				{
					_gridModel.InsertColumn(0);
				}
			}
		}

		#endregion

		/// <summary>
		/// Meant for override only, always call base class last.
		/// </summary>
		public override void Dispose()
		{
			if (_gridModel != null)
			{
				// Unsubscribe from the same model before base disposal so the grid model holds no
				// reference back to this view model.
				_gridModel.ItemAdded -= ModelItemAdded;
				_gridModel.ItemRemoved -= ModelItemRemoved;
				_gridModel.ItemMoved -= ModelItemMoved;
			}
			base.Dispose();
		}

		#region Properties

		/// <summary>
		/// Size of venue object
		/// </summary>
		public override Size FrameSize
		{
			get
			{
				return new Size(25, 50);
			}
		}

        [Browsable(false)]
        public double MinimumFrameWidth
        {
            get { return 400.0; }
        }

		/// <summary>
		/// Rectangle containing all of the visible array items.
		/// </summary>
		public override Rect RectangleBounds
		{
			get
			{
				double height;
				double width;
				Rect collectionRectangle;

				height = FrameSize.Height;
                
                width = MinimumFrameWidth;

				// Height stacks every item's height on top of the frame height, while width takes
				// the widest item but never less than 400. Example: items 300 and 520 wide give
				// 520 + 25*2 = 570.
				foreach (IVenueObject item in _items)
				{
                    if (item.RectangleBounds.Width > width)
                    {
                        width = item.RectangleBounds.Width;
                    }

					height += item.RectangleBounds.Height;
				}

                width = width + FrameSize.Width*2;
				collectionRectangle = new Rect(Location, new Size(width, height));

				return collectionRectangle;
			}
		}

		[Browsable(false)]
		public bool CanDisplayArraySlotFrame
		{
			// The empty-slot frame shows only while the array holds no items; add, remove and move
			// handlers raise change notification for it.
			get { return Items.Count==0; }
		}

		#region Permissions

		/// <summary>
		/// Gets a value indicating whether [is access allowed].
		/// </summary>
		public override bool IsAccessAllowed
		{
			get
			{
				return Session == null || Session.IsAllowedGuiFunction(GuiFunctionIndexes.ModeViewArrayConfiguration);
			}
		}
		#endregion

		#endregion

		#region Methods

		/// <summary>
		/// Returns true if this container is allowed to receive the object(s)
		/// </summary>
		public override bool CanAdd(QuantityItem<IProductInfo> products)
		{
			//!If there are no items in the array then it can receive the object if the rest of the validation passes
			if (Items.Count == 0 && base.CanAdd(products))
			{
				return true;
			}
			// The array holds at most 24 devices, so a full array rejects any further product even
			// when base validation passes.
			if (!base.CanAdd(products) || 24 - Items.Count == 0)
			{
				return false;
			}
			return CanAdd(products.Data.ProductName);
		}

		/// <summary>
		/// check to make sure dropped device deviceType is allowed and that device is not already in container
		/// </summary>
		public override bool CanAdd(IBasicDeviceInfo deviceInfo)
		{
			if (!base.CanAdd(deviceInfo))
			{
				return false;
			}

			return CanAdd(deviceInfo.Model);
		}

		/// <summary>
		/// Check to make sure we can accept an item
		/// </summary>
		/// <param name="items"></param>
		/// <returns></returns>
		public override bool CanAdd(List<IVenueObject> items)
		{
            // An empty array defers wholly to base validation and skips the combination check, so
            // the first devices dropped set what may follow.
            if (Items.Count == 0)
                return base.CanAdd(items);

			if (items == null)
				return false;

			//!Make sure that we can add that number of devices in this array
			if (!DoesContainerHaveSpace(items.Count()))
				return false;

			foreach (IVenueObject item in items)
			{
				//!If the item is a device view model we now have two kinds of devices to support, one a regular device and one that is just an image
				IHaveDataModel<IVenueDevice> deviceViewModel = item as IHaveDataModel<IVenueDevice>;
				// Items that are not device view models, such as image-only devices, are checked
				// with an empty name.
				string deviceName = string.Empty;
				if (deviceViewModel != null)
				{
					deviceName = deviceViewModel.Model.ProductInfo.ProductName;
				}

				if (!CanAdd(deviceName))
				{
					return false;
				}
			}
			return true;
		}

		bool CanAllowCombination(string deviceName)
		{
			IArrayModel arrayModel = _gridModel as IArrayModel;
			// Without an array model no combination is allowed, so every non-empty array rejects
			// further devices.
			return arrayModel != null && arrayModel.CanAllowCombination(deviceName);
		}

		public void HandlePreviewMouseDownEvent(object sender, RoutedEventArgs e)
		{
			ButtonClicked(sender, e);
		}


		protected override void UpdateRightClickContextMenu()
		{
			var item = _rightClickDragContextMenu.Items[0] as System.Windows.Controls.MenuItem; // Add Multiple
			if (item != null)
			{
				// Add Multiple is disabled when exactly one slot remains, since a single add
				// covers that case.
				item.IsEnabled = (24 - Items.Count) != 1;
			}
		}

		protected override void OnAddMultiple()
		{
			// The numeric pad cannot request more devices than the free slots left out of 24.
			_numericPadViewModel.MaxCount = 24 - Items.Count;
			_windowGovernor.ShowDialog(_numericPadViewModel);
			AddDevicesFromRightClickContextMenu(_numericPadViewModel.Count);
		}

		/// <summary>
		/// This function determines wheter a given container has enough space to enable a given number of venue objects
		/// to be added. Each container will have different rules about this.
		/// </summary>
		/// <param name="numberOfDevicesBeingAdded"></param>
		/// <returns></returns>
		public override bool DoesContainerHaveSpace(int numberOfDevicesBeingAdded)
		{

			int currentNumberDevices;

			// Null entries do not count toward the 24-device limit here, unlike the other limit
			// checks that use Items.Count.
			currentNumberDevices = Items.Count(i => i != null);

			return currentNumberDevices + numberOfDevicesBeingAdded <= 24;
		}

		protected override int GetMaxDevicesCount()
		{
			return 24;
		}

		protected override int GetAcceptableCount()
		{
			return 24 - Items.Count;
		}

		#region Event Handlers

		private void ModelItemAdded(IVenueItem item, int column, int row)
		{
			CheckCreateAndInsertViewModel(item, row);
			NotifyOfPropertyChange(() => CanDisplayArraySlotFrame);
			UpdateDeviceProperties();
        }

		private void ModelItemRemoved(IVenueItem item, int column, int row)
		{
			// Deselection is skipped for an out-of-range row, but RemoveAt still runs with that
			// row.
			if (row >= 0 && row < Items.Count)
			{
				IVenueObject itemtoBeRemoved = Items[row];
				_parent.UnselectOnly((ISelectable)itemtoBeRemoved);
			}
			Items.RemoveAt(row);
			NotifyOfPropertyChange(() => CanDisplayArraySlotFrame);
			UpdateDeviceProperties();
		}

		private void ModelItemMoved(int previousColumn, int previousRow, int newColumn, int newRow)
		{
			NotifyOfPropertyChange(() => CanDisplayArraySlotFrame);
			UpdateDeviceProperties();
		}


		bool CanAdd(string deviceName)
		{
			return CanAllowCombination(deviceName);
		}
		#endregion
		#endregion
	}
}
