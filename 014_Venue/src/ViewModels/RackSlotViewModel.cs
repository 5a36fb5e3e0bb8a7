namespace Venue.ViewModels
{
    #region Usings

    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;

    using Utilities;
    using Utilities.ViewModels;

    using Foundation;
    using Foundation.Interfaces;

    using Venue.Adorners;

    #endregion

    public class RackSlotViewModel : SlotViewModel
    {
        #region Data

        private RackInsertAdorner _adorner;
        private int _totalSlotsInRow;
        private RackRowViewModel _containingRow; 

        #endregion

        public RackSlotViewModel(ICollectionViewModel parent, int totalSlots, RackRowViewModel containingRow) 
            : base(parent)
        {
            // The row's slot count is kept so width and size can be split evenly; a count of zero
            // would divide by zero in WidthUnits and Size.
            _totalSlotsInRow = totalSlots;
            this._containingRow = containingRow;
        }

        public override IVenueObject Device
        {
            get
            {
                return base.Device;
            }
            set
            {
                base.Device = value;
                // Assigning a device also resizes the whole row to the device's rack height, via
                // SetHeightUnits.
                this.SetHeightUnits(value);
            }
        }

        /// <summary>
        /// This assumes row spans full size of Rack
        /// </summary>
        public double WidthUnits
        {
            get
            {
                // Width is a fraction of the rack, for example 4 slots give 0.25 each.
                return 1d / _totalSlotsInRow;
            }
        }

        /// <summary>
        /// The height for a given Slot.
        /// </summary>
        public double HeightUnits
        {
            get
            {
                // Get the height from the model, instead of the actual device
                // NOTE: This allows us to store the height of a slot in a 2D array model for easier/cleaner manipulation. (INSTEAD of in the device)
                // NOTE: It also helps us manage the UI reactivity
                var backing = this._parent.Model as IGriddedNodeCollection;
                if (backing != null)
                {
                    var location = this.FindPositionInParent();

                    // use the height or a min height of one slot
                    var height = backing.ContainerContents[location.X][location.Y].HeightUnits;
                    // A stored height of zero or less is reported as one unit, so an empty slot
                    // still has visible height.
                    return height > 0 ? height : 1;
                }

                // if we get here, our object was corrupted
                TelnetLog.Fail("Rack Corrupted --> the model's height units cannot be accessed");
                return 1;
            }
            set
            {
                // Set Height in the model
                // NOTE: This allows us to store the height of a slot in a 2D array model for easier/cleaner manipulation.
                // NOTE: It also helps us manage the UI reactivity
                var backing = this._parent.Model as IGriddedNodeCollection;
                if (backing != null)
                {
                    var location = this.FindPositionInParent();
                    // The height lives in the parent model's grid at this slot's row and column,
                    // not on the device itself.
                    backing.ContainerContents[location.X][location.Y].HeightUnits = value;
                }
                else
                {
                    TelnetLog.Fail("Rack Corrupted --> the model's height units cannot be set");
                }

                // Size depends on HeightUnits, so bindings to Size must be told when the height
                // changes.
                this.NotifyOfPropertyChange(() => this.Size);
            }
        }

        /// <summary>
        /// Size for the slot
        /// </summary>
        public Size Size
        {
            get
            {
                // Size is the unit width divided by the slot count by the unit height times the
                // height units, for example 2 slots of height 3 give half the unit width and three
                // unit heights.
                return new Size(RackViewModel.UnitWidthStatic / _totalSlotsInRow, RackViewModel.UnitHeight * this.HeightUnits);
            }
        }

        /// <summary>
        /// Slot needs to know how many slots high it is
        /// </summary>
        /// <param name="device"></param>
        private void SetHeightUnits(IVenueObject device)
        {
            var validHeight = device as IHaveRackSize;
            if (validHeight != null)
            {
                // Every slot in the containing row, including this one, takes the device height,
                // keeping the row uniform. Devices without a rack size leave heights unchanged.
                foreach (RackSlotViewModel slot in this._containingRow.Slots)
                {
                    slot.HeightUnits = validHeight.RackUnits.Height;
                }
            }
        }

        #region Drag and Drop Stuff

        public virtual void HandleDragEnter(DragEventArgs e)
        {
            this.HandleDragOver(e);
        }

        public virtual void HandleDragOver(DragEventArgs e)
        {
            // The drop is refused when the only item dragged is the device already in this slot,
            // or when the parent cannot accept what is dragged.
            var domainIsValid = ! this.IsDraggingCurrentDevice(e) && this.ParentCanContainItems(e);
            if (domainIsValid)
            {
                // add graphic
                var element = e.Source as UIElement;
                var visual = e.Source as Visual;
                var typeOfAdorner = this.DetermineTypeOfAdorner(e.GetPosition(e.Source as IInputElement));

                TelnetLog.Assert(element != null);
                TelnetLog.Assert(visual != null);

                // One adorner is kept per slot and updated on later drag-over events instead of
                // being recreated each time.
                if (this._adorner == null)
                {
                    this._adorner = new RackInsertAdorner(element, AdornerLayer.GetAdornerLayer(visual), typeOfAdorner);
                }
                else
                {
                    this._adorner.UpdateAdorner(typeOfAdorner);
                }
            }
            else
            {
                // don't drop here
                e.Effects = DragDropEffects.None;
                // When the drop is refused the drag shows no effect and any insert marker is
                // removed.
                this.CleanUpAdorner();
            }
        }

        public virtual void HandleDragLeave(DragEventArgs e)
        {
            this.CleanUpAdorner();
        }

        /// <summary>
        /// Based on the point we dropped at, get the slot position for the item we're inserting.
        /// </summary>
        /// <param name="dropPoint"></param>
        /// <returns></returns>
        public System.Drawing.Point GetInsertIndex(System.Windows.Point dropPoint)
        {
            // clean up the adorner
            this.CleanUpAdorner();

            var slotPosition = FindPositionInParent();
            var typeOfAdorner = this.DetermineTypeOfAdorner(dropPoint);
            if (typeOfAdorner == TypeOfAdorner.Bottom)
            {
                // A drop on the lower half inserts after this slot's row, so the row index moves
                // down by one.
                slotPosition.X += 1;
            }

            return slotPosition;
        }

        /// <summary>
        /// Removed the insert adorner
        /// </summary>
        private void CleanUpAdorner()
        {
            if (this._adorner != null)
            {
                this._adorner.Destroy();
                this._adorner = null;
            }
        }

        /// <summary>
        /// Slot calls parent to see if dropped object is valid
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool ParentCanContainItems(DragEventArgs e)
        {
            QuantityItem<IProductInfo> productInfo;
            System.Collections.Generic.List<IMovable> movables;
            TeltaNexCommon.GetDragDropInfoForRacks(out movables, out productInfo, e);

            if (productInfo != null)
            {
                // A catalogue product being dragged is checked on its own; if none, the dragged
                // movables are checked.
                return this._parent.CanAdd(productInfo);
            }

            if (movables != null)
            {
                // Every dragged item must be a venue object the parent can add; a single failing
                // item rejects the whole drop, and an empty list is accepted.
                return movables.TrueForAll(x => x is IVenueObject && this._parent.CanAdd(x as IVenueObject));
            }

            return false;
        }

        /// <summary>
        /// Little hack because of inheritance issues
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool IsDraggingCurrentDevice(DragEventArgs e)
        {
            var draggedItems = e.Data.GetData(typeof(System.Collections.Generic.List<IMovable>)) as System.Collections.Generic.List<IMovable>;

            // Only a drag of exactly one item is compared with the current device; multi-item
            // drags never count as dragging the current device.
            if (draggedItems != null && draggedItems.Count == 1 && draggedItems[0].Equals(this._device))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Decides the output adorner
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private Venue.Adorners.TypeOfAdorner DetermineTypeOfAdorner(System.Windows.Point point)
        {
            // note that full size won't show up visually because we don't have positions calculated
            // slots do not understand their position in the rack UI yet
            if (this._device == null)
            {
                // An empty slot always gets a full-slot marker regardless of cursor position.
                return TypeOfAdorner.Full;
            }

            // top / bottom depending on where the cursor is
            var toTop = point.Y <= this.Size.Height / 2;

            // inserting at end
            if (toTop)
            {
                return TypeOfAdorner.Top;
            }

            return TypeOfAdorner.Bottom;
        } 
        #endregion

        /// <summary>
        /// Calculates this slot's position from 0,0 in the 2D array representation
        /// </summary>
        /// <returns></returns>
        private System.Drawing.Point FindPositionInParent()
        {
            // Position is found by searching the parent rack's rows and slots for this instance,
            // so it stays correct after rows are inserted or removed.
            var tmpParent = this._parent as RackViewModel;
            TelnetLog.Assert(tmpParent != null);

            for (int i = 0; i < tmpParent.Rows.Count; i++)
            {
                for (int q = 0; q < tmpParent.Rows[i].Slots.Count; q++)
                {
                    if (tmpParent.Rows[i].Slots[q].Equals(this))
                    {
                        // X is the row index and Y the slot index within that row.
                        return new System.Drawing.Point(i, q);
                    }
                }
            }

            // if we hit here, something is corrupted.  This slot is not contained in future parent
            TelnetLog.Fail("Parent does not contain this slot");
            // When the slot is not found the origin (0,0) is returned, which points at the first
            // slot of the first row.
            return new System.Drawing.Point();
        }
    }
}
