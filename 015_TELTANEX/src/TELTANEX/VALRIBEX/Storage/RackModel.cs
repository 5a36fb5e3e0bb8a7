namespace TELTANEX.VALRIBEX.Storage
{
    using Foundation;
    using Foundation.Interfaces;
    using global::Storage.Models;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;

    /// <summary>
    /// A rack grid where each column holds one device width. A device of RackWidthUnits w fills a
    /// column of 1/w rows; for example, w = 0.5 gives 2 rows.
    /// </summary>
    public class RackModel : Rack
    {
        public RackModel(string name, IVenueElementKey key = null)
            : base(name, key)
        {
        }

        public override DeviceContainerType ContainerType
        {
            get { return DeviceContainerType.Rack; }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("Rack Key=");
            builder.Append(Key);
            builder.Append(", Name=");
            builder.Append(_name);

            return builder.ToString();
        }

        /// <summary>
        /// Inserting may resize, remove or add columns first. Moved-item events are raised only
        /// after the new item's key has been placed, so listeners see the final layout.
        /// </summary>
        public override void Insert(IVenueItem item, Point position)
        {
            ushort newSlot = (ushort)position.Y;
            int newColumn = position.X;
            var itemsMoved = new List<Tuple<Point, Point>>();

            bool addNewItem = SetupRackForInsert(item, ref newSlot, ref newColumn, ref itemsMoved);
            if (addNewItem)
            {
                // Copy all the logic for filling empty space from NodeCollection
                if (item.LocationHint.X > position.X && this.ColumnCount > newColumn + 1)
                {
                    // New item is being inserted before the next column, so steal that column's height
                    _venueElementColumns[newColumn][0].HeightUnits =
                        _venueElementColumns[newColumn + 1][0].HeightUnits;
                }
                else if (item.LocationHint.X < position.X && newColumn > 0)
                {
                    // New item is being inserted after the previous column, so steal that column's height
                    _venueElementColumns[newColumn][0].HeightUnits =
                        _venueElementColumns[newColumn - 1][0].HeightUnits;
                }
            }

            item.LocationHint = new Point(newColumn, newSlot);
            this.SetKeyAtPosition(item.Key, (ushort)newColumn, newSlot);

            if (addNewItem)
            {
                // Notify external classes about moved items AFTER the new item has been added
                foreach (var tup in itemsMoved)
                {
                    this.RaiseItemMovedEvent(tup.Item1.X, tup.Item1.Y, tup.Item2.X, tup.Item2.Y);
                }
            }

            ((NodeCollection)this).Add(item);
        }

        /// <summary>
        /// Returns false when the target slot already fits the device and is free, so no new column
        /// is needed. Returns true after new columns have been inserted, and the shifted items are
        /// then passed out through itemsMoved. A non-device item returns true with nothing changed.
        /// </summary>
        private bool SetupRackForInsert(IVenueItem item, ref ushort slot, ref int column, ref List<Tuple<Point, Point>> itemsMoved)
        {
            IBasicDeviceInfo device = item as IBasicDeviceInfo;
            if (device == null)
                return true;

            // The cast truncates, so w = 0.4 gives 2 rows.
            int numRows = (int)(1.0 / device.RackWidthUnits);

            // Check if the column can be resized -- it must be empty to be resized
            if (this.ColumnCanBeResized(column, device))
            {
                // Resize the column, which will leave a previously placed item 
                // modified and left to find a new place
                ResizeColumn(column, numRows);

                // We have the column checked beforehand, so we just correct the position in the new column.
                if(slot >= _venueElementColumns[column].Length)
                {
                    slot = 0;
                }
            }

            // This occurs if a device is changed in the UI and changes to a new column from its old column.
            if (OldColumnShouldBeRemoved(item, slot, column))
            {
                RemoveColumn((ushort)item.LocationHint.X);
                // Removing a column to the left shifts the target column index down by one.
                if (item.LocationHint.X < column)
                    column--;
            }

            // If there is no column for the device to insert into, we need to either insert
            // a whole new column or basically just say this removes it from the rack.
            if (DeviceFitsInSlot(column, slot, device))
            {
                return false;
            }

            if (slot >= numRows)
                slot = 0;
           
            itemsMoved = InsertNewColumns(item, column, numRows);

            return true;
        }

        /// <summary>
        /// Returns true only when the item is already in this rack, its old column now has no
        /// device, and the target is either occupied or does not fit. The emptied column is then
        /// removed.
        /// </summary>
        private bool OldColumnShouldBeRemoved(IVenueItem item, ushort newSlot, int newColumn)
        {
            var device = item as IBasicDeviceInfo;
            bool isContained = this.Equals(item.Parent);
            bool isDifferentColumn = !DeviceFitsInSlot(newColumn, newSlot, device);
            bool ifColumnEmptied = false;
            bool doesNewSlotExist = true;

            if(newColumn < _venueElementColumns.Length && newSlot < _venueElementColumns[newColumn].Length)
            {
                doesNewSlotExist = _venueElementColumns[newColumn][(int)newSlot] != null
                                    && _venueElementColumns[newColumn][(int)newSlot].Key != null;
            }
            

            if (isContained)
            {
                // If the rack does not have an item inside of it.
                ifColumnEmptied = !ColumnContainsAnyDevice(item.LocationHint.X);
            }

            if (isContained && (doesNewSlotExist || isDifferentColumn))
            {
                return ifColumnEmptied;
            }

            return false;
        }

        /// <summary>
        /// Only an empty column whose row count differs from what the device needs may be resized.
        /// </summary>
        private bool ColumnCanBeResized(int column, IBasicDeviceInfo device)
        {
            int numRows = (int)(1.0 / device.RackWidthUnits);
            if (column >= _venueElementColumns.Length)
            {
                return false;
            }
            // Empty, and size <> row width, ergo we resize it because the device doesn't fit.
            return (!ColumnContainsAnyDevice(column) && _venueElementColumns[column].Length != numRows);
        }

        /// <summary>
        /// Ensure that the rack has the proper columns/numRows to hold a new item
        /// </summary>
        /// <returns>Return list of elements moved so that they can be added once the new item is setup</returns>
        private List<Tuple<Point, Point>> InsertNewColumns(IVenueItem rackitem, int newColumnIndex, int numRows)
        {
            int toAdd;

            // If the new column is beyond what's available now, insert a bunch of new columns
            if (newColumnIndex >= _venueElementColumns.Length)
            {
                toAdd = 1 + newColumnIndex - _venueElementColumns.Length;
                for (int i = _venueElementColumns.Length; i <= newColumnIndex; i++)
                {
                    InsertColumn((ushort)i);
                    if(!this.Equals(rackitem.Parent))
                    {
                        Foundation.Caretaker.Instance.ExecuteAdd(
                            new UndoCreateColumn(this, i));
                    }

                    if (i == newColumnIndex)
                    {
                        ResizeColumn(i, numRows);
                    }
                }
            }
            else // otherwise, just insert the one column we need, and resize it
            {
                InsertColumn((ushort)newColumnIndex);
                if (!this.Equals(rackitem.Parent))
                {
                    Foundation.Caretaker.Instance.ExecuteAdd(
                        new UndoCreateColumn(this, newColumnIndex));
                }

                ResizeColumn(newColumnIndex, numRows);
                toAdd = 1;
            }

            // Update location hints for all columns after the inserted one
            var itemsMoved = new List<Tuple<Point, Point>>();
            for (int c = newColumnIndex + 1; c < _venueElementColumns.Length; c++)
            {
                for (int i = 0; i < _venueElementColumns[c].Length; i++)
                {
                    IContainerSpaceInfo item = _venueElementColumns[c][i];
                    IVenueItem node = GetByElementKey(item.Key);
                    if (node != null)
                    {
                        node.LocationHint = new Point(c, i);

                        // The recorded "from" point is c - 1, while the "to" point is
                        // the current index c.
                        itemsMoved.Add(new Tuple<Point, Point>(new Point(c - 1, i), new Point(c, i)));
                    }
                }
            }

            return itemsMoved;
        }

        /// <summary>
        /// A slot fits only when it exists, holds no device, and the row count of the column
        /// matches 1/RackWidthUnits exactly.
        /// </summary>
        private bool DeviceFitsInSlot(int column, int row, IBasicDeviceInfo device)
        {
            if (column >= _venueElementColumns.Length || (_venueElementColumns[column] != null && row >= _venueElementColumns[column].Length))
            {

                return false;
            }

            //This will occur when we do a rackless speaker change with red lining 
            //a new speaker overlaping into a rack and changing that particular rack's height to the new device's.
            if(_venueElementColumns[column] == null)
            {
                return true;
            }

            IBasicDeviceInfo curDevice = _venueElementColumns[column][row] == null ? 
                null : GetByElementKey(_venueElementColumns[column][row].Key) as IBasicDeviceInfo;

            return curDevice == null && device.RackWidthUnits == 1.0/_venueElementColumns[column].Length;
        }

        /// <summary>
        /// With no location given, the item goes into a new column appended at the end and sized
        /// for the device.
        /// </summary>
        protected override void OnAddPlaceNewItem(IVenueItem item, System.Nullable<Point> location = null)
        {
            // Add it to a new column
            if (!location.HasValue)
            {
                IBasicDeviceInfo info = item as IBasicDeviceInfo;
                Foundation.TelnetLog.Assert((info != null) && (info.RackWidthUnits >= 0 && info.RackWidthUnits <= 1));

                int numRows = (int)(1.0 / info.RackWidthUnits);
                ushort newCol = ColumnCount;
                InsertColumn(newCol);

                ResizeColumn(newCol, numRows);

                location = new Point(newCol, 0);
            }

            Insert(item, location.Value);
            SetKeyAtPosition(item.Key, (ushort)item.LocationHint.X, (ushort)item.LocationHint.Y);
        }

        /// <summary>
        /// Does nothing when a column is emptied in the insertion process.
        /// </summary>
        /// <param name="column">The soon-to-be emptied column.</param>
        protected override void EmptyColumnBehavior(int column)
        {
        }

        /// <summary>
        /// Execute does nothing because the column is already inserted. Undo looks up the rack
        /// again by key and removes the column. This fails if the rack is gone.
        /// </summary>
        private class UndoCreateColumn : ICommand
        {
            private readonly IVenueElementKey _rackModelKey;
            private readonly int _columnIndex;
            private readonly string _rackModelName;

            public UndoCreateColumn(RackModel rackModel, int columnIndex)
            {
                _columnIndex = columnIndex;
                _rackModelKey = rackModel.Key;
                _rackModelName = rackModel.ToString();
            }

            public bool Execute()
            {
                return true;
            }

            public bool Unexecute()
            {
                var rackModel = NodeCollectionManager.Instance.GetByElementKey(_rackModelKey) as RackModel;
                return rackModel != null && rackModel.RemoveColumn((ushort)_columnIndex);
            }

            public override string ToString()
            {
                return "Remove column " + _columnIndex + " of Rack " + _rackModelName;
            }
        }

        private bool ColumnContainsAnyDevice(int column)
        {
            int numRows = _venueElementColumns[column].Length;
            for (int i = 0; i < numRows; i++)
            {
                IBasicDeviceInfo curDevice = _venueElementColumns[column][i] == null ? 
                    null : GetByElementKey(_venueElementColumns[column][i].Key) as IBasicDeviceInfo;
                if (curDevice != null)
                    return true;
            }
            return false;
        }
        #region IFacade Implementation

        /// <summary>
        /// Checks if the current container model supports the specified venue item 
        /// to be added.
        /// </summary>
        /// <param name="venueItem">
        /// An <see langword="interface"/> of type <see cref="IVenueItem"/> or 
        /// <see cref="IBasicDeviceInfo"/>.
        /// </param>
        /// <returns><see langword="true"/> if the current container model 
        /// supports the specified venue item, <see langword="false"/> otherwise.</returns>
        public override bool CanAdd(IVenueItem venueItem)
        {
            var device = venueItem as IBasicDeviceInfo;
            if (device == null)
            {
                return false;
            }

            var position = venueItem.LocationHint;

            if (!IsPositionValid(position.X, position.Y))
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
