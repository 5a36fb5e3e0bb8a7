using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A collection laid out in columns of rows (rack slots, array boxes). Every cell holds the key
    /// of the item placed there (or none) and the cell's height in units; an item's LocationHint is
    /// its column and row. The grid is saved with the collection; the items are saved apart and
    /// find their cells again by key.
    /// </summary>
    public class GriddedNodeCollection : NodeCollection, IGriddedNodeCollection
    {
        protected IContainerSpaceInfo[][] _venueElementColumns = new IContainerSpaceInfo[0][];
        private ushort _defaultColumnHeight = 1;

        public GriddedNodeCollection(string name, IVenueElementKey key = null)
            : base(name, key)
        {
        }

        public event ItemAddedDelegate ItemAdded;
        public event ItemRemovedDelegate ItemRemoved;
        public event ItemMovedDelegate ItemMoved;
        public event ColumnInsertedDelegate ColumnInserted;
        public event ColumnRemovedDelegate ColumnRemoved;
        public event ColumnRemovedDelegate RemovingColumn;
        public event ColumnResizedDelegate ColumnResized;

        #region Grid

        public IContainerSpaceInfo[][] ContainerContents
        {
            get { return _venueElementColumns; }
            set { _venueElementColumns = value ?? new IContainerSpaceInfo[0][]; }
        }

        public ushort ColumnCount
        {
            get { return (ushort)_venueElementColumns.Length; }
        }

        public ushort DefaultColumnHeight
        {
            get { return _defaultColumnHeight; }
            set { _defaultColumnHeight = value; }
        }

        public virtual int MinimumColumnCount
        {
            get { return 0; }
        }

        public bool HasEmptyColumns
        {
            get { return GetLocationsOfEmptyColumns().Count > 0; }
        }

        /// <summary>
        /// The speaker model in each cell, [column][row] as ContainerContents; null for an empty
        /// cell.
        /// </summary>
        public SpeakerModel[][] GNCSpeakerModels
        {
            get
            {
                return _venueElementColumns.Select((cells, column) => cells.Select((cell, row) =>
                {
                    var device = GetItemAtPosition(column, row) as IVenueDevice;
                    return device == null || device.ProductInfo == null ? null : new SpeakerModel(device.ProductInfo.ProductName);
                }).ToArray()).ToArray();
            }
        }

        public int GetRowCount(int column)
        {
            if (column < 0 || column >= _venueElementColumns.Length) return 0;
            return _venueElementColumns[column].Length;
        }

        public int GetTotalDeviceSlots()
        {
            return _venueElementColumns.Sum(column => column.Length);
        }

        public bool IsPositionValid(int column, int row)
        {
            return column >= 0 && row >= 0 && column < _venueElementColumns.Length && row < _venueElementColumns[column].Length;
        }

        /// <summary>
        /// The height of the rows of a new column.
        /// </summary>
        protected virtual ushort GetNewColumnHeight()
        {
            return DefaultColumnHeight;
        }

        public void InsertColumn(ushort index)
        {
            if (index > _venueElementColumns.Length) index = (ushort)_venueElementColumns.Length;
            ushort rows = GetNewColumnHeight();
            var column = NewColumn(rows, 1.0);
            var columns = _venueElementColumns.ToList();
            columns.Insert(index, column);
            _venueElementColumns = columns.ToArray();
            ShiftLocations(index + 1);
            RaiseColumnInsertedEvent(index, rows);
        }

        /// <summary>
        /// Takes the column out; the items of the columns to its right move one column left.
        /// </summary>
        public bool RemoveColumn(ushort index)
        {
            if (index >= _venueElementColumns.Length) return false;
            var removing = RemovingColumn;
            if (removing != null) removing(index);
            var columns = _venueElementColumns.ToList();
            columns.RemoveAt(index);
            _venueElementColumns = columns.ToArray();
            ShiftLocations(index);
            RaiseColumnRemovedEvent(index);
            return true;
        }

        /// <summary>
        /// Gives the column the number of rows; rows beyond it are dropped, new rows take the
        /// height of the column's first row.
        /// </summary>
        public virtual void ResizeColumn(int index, int rows)
        {
            if (index < 0 || index >= _venueElementColumns.Length || rows < 0) return;
            var old = _venueElementColumns[index];
            double height = old.Length > 0 && old[0] != null ? old[0].HeightUnits : 1.0;
            var column = NewColumn(rows, height);
            for (int i = 0; i < Math.Min(rows, old.Length); i++)
            {
                if (old[i] != null) column[i] = old[i];
            }
            _venueElementColumns[index] = column;
            var resized = ColumnResized;
            if (resized != null) resized(index, rows);
        }

        public void RemoveEmptyColumns(bool ignoreMinimumColumnCount = false)
        {
            var empty = GetLocationsOfEmptyColumns();
            for (int i = empty.Count - 1; i >= 0; i--)
            {
                if (!ignoreMinimumColumnCount && ColumnCount <= MinimumColumnCount) break;
                RemoveColumn(empty[i]);
            }
        }

        public List<ushort> GetLocationsOfEmptyColumns()
        {
            var result = new List<ushort>();
            for (ushort c = 0; c < _venueElementColumns.Length; c++)
            {
                if (CountNonEmptyCellsInColumn(c) == 0) result.Add(c);
            }
            return result;
        }

        public int CountNonEmptyCellsInColumn(int column)
        {
            if (column < 0 || column >= _venueElementColumns.Length) return 0;
            return _venueElementColumns[column].Count(cell => cell != null && cell.Key != null);
        }

        public IVenueElementKey GetKeyAtPosition(int column, int row)
        {
            if (!IsPositionValid(column, row)) return null;
            var cell = _venueElementColumns[column][row];
            return cell == null ? null : cell.Key;
        }

        public IVenueItem GetItemAtPosition(int column, int row)
        {
            var key = GetKeyAtPosition(column, row);
            return key == null ? null : GetByElementKey(key);
        }

        /// <summary>
        /// Puts the key in the cell, keeping the cell's height.
        /// </summary>
        protected void SetKeyAtPosition(IVenueElementKey key, ushort column, ushort row)
        {
            if (!IsPositionValid(column, row)) return;
            var old = _venueElementColumns[column][row];
            _venueElementColumns[column][row] = new ContainerSpaceInfo(key, old != null ? old.HeightUnits : 1.0);
        }

        /// <summary>
        /// True when the key already has a cell, as it has for an item whose place was read from
        /// the venue file.
        /// </summary>
        protected bool KeyPositionIsSet(IVenueElementKey key)
        {
            int column = 0, row = 0;
            return TryGetItemPosition(key, ref column, ref row);
        }

        public bool TryGetItemPosition(IVenueElementKey itemToFind, ref int foundColumn, ref int foundRow)
        {
            if (itemToFind == null) return false;
            for (int c = 0; c < _venueElementColumns.Length; c++)
            {
                for (int r = 0; r < _venueElementColumns[c].Length; r++)
                {
                    var cell = _venueElementColumns[c][r];
                    if (cell != null && itemToFind.Equals(cell.Key))
                    {
                        foundColumn = c;
                        foundRow = r;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Also gives the item's position among the filled cells of its column.
        /// </summary>
        public bool TryGetItemPosition(IVenueItem itemToFind, ref int foundColumn, ref int foundRow, ref int foundPosition)
        {
            if (itemToFind == null || !TryGetItemPosition(itemToFind.Key, ref foundColumn, ref foundRow)) return false;
            int position = 0;
            for (int r = 0; r < foundRow; r++)
            {
                var cell = _venueElementColumns[foundColumn][r];
                if (cell != null && cell.Key != null) position++;
            }
            foundPosition = position;
            return true;
        }

        /// <summary>
        /// Keys column by column from the left, each column from the top.
        /// </summary>
        public List<IVenueElementKey> GetKeysSortedByPosition()
        {
            var result = new List<IVenueElementKey>();
            foreach (var column in _venueElementColumns)
            {
                result.AddRange(column.Where(cell => cell != null && cell.Key != null).Select(cell => cell.Key));
            }
            return result;
        }

        /// <summary>
        /// Moves the key of a cell to another cell and the item's LocationHint with it.
        /// </summary>
        protected void MoveItem(int fromColumn, int fromRow, int toColumn, int toRow)
        {
            if (!IsPositionValid(fromColumn, fromRow) || !IsPositionValid(toColumn, toRow)) return;
            var key = GetKeyAtPosition(fromColumn, fromRow);
            SetKeyAtPosition(null, (ushort)fromColumn, (ushort)fromRow);
            SetKeyAtPosition(key, (ushort)toColumn, (ushort)toRow);
            var item = key == null ? null : GetByElementKey(key);
            if (item != null) item.LocationHint = new Point(toColumn, toRow);
            RaiseItemMovedEvent(fromColumn, fromRow, toColumn, toRow);
        }

        private static IContainerSpaceInfo[] NewColumn(int rows, double heightUnits)
        {
            var column = new IContainerSpaceInfo[rows];
            for (int i = 0; i < rows; i++)
            {
                column[i] = new ContainerSpaceInfo(null, heightUnits);
            }
            return column;
        }

        /// <summary>
        /// Sets the LocationHint of the items from the column on to their cells again, after a
        /// column was inserted or removed before them.
        /// </summary>
        private void ShiftLocations(int fromColumn)
        {
            for (int c = fromColumn; c < _venueElementColumns.Length; c++)
            {
                for (int r = 0; r < _venueElementColumns[c].Length; r++)
                {
                    var key = GetKeyAtPosition(c, r);
                    var item = key == null ? null : GetByElementKey(key);
                    if (item != null) item.LocationHint = new Point(c, r);
                }
            }
        }

        #endregion

        #region Adding and removing

        /// <summary>
        /// An item whose key has a cell is taken in as it is. Any other item is placed first: at
        /// its LocationHint when that cell is free, else where OnAddPlaceNewItem puts it.
        /// </summary>
        public override void Add(IVenueItem item)
        {
            if (item == null) return;
            int column = 0, row = 0;
            if (TryGetItemPosition(item.Key, ref column, ref row))
            {
                item.LocationHint = new Point(column, row);
                base.Add(item);
                var added = ItemAdded;
                if (added != null) added(item, column, row);
                return;
            }
            var hint = item.LocationHint;
            Point? location = null;
            if (IsPositionValid(hint.X, hint.Y) && GetKeyAtPosition(hint.X, hint.Y) == null)
                location = hint;
            OnAddPlaceNewItem(item, location);
        }

        /// <summary>
        /// Places a new item: with no location given, in the first free cell, or in a new column
        /// added on the right when every cell is taken.
        /// </summary>
        protected virtual void OnAddPlaceNewItem(IVenueItem item, Point? location = null)
        {
            if (!location.HasValue)
            {
                for (int c = 0; c < _venueElementColumns.Length && !location.HasValue; c++)
                {
                    for (int r = 0; r < _venueElementColumns[c].Length; r++)
                    {
                        if (GetKeyAtPosition(c, r) == null)
                        {
                            location = new Point(c, r);
                            break;
                        }
                    }
                }
            }
            if (!location.HasValue)
            {
                ushort newColumn = ColumnCount;
                InsertColumn(newColumn);
                location = new Point(newColumn, 0);
            }
            Insert(item, location.Value);
        }

        public override void Insert(IVenueItem item, Point position)
        {
            if (item == null || !IsPositionValid(position.X, position.Y)) return;
            item.LocationHint = position;
            SetKeyAtPosition(item.Key, (ushort)position.X, (ushort)position.Y);
            Add(item);
        }

        public override void Remove(IVenueItem item)
        {
            if (item == null) return;
            int column = 0, row = 0;
            if (TryGetItemPosition(item.Key, ref column, ref row))
            {
                Remove(item.Key, column, row);
            }
            base.Remove(item);
            var removed = ItemRemoved;
            if (removed != null) removed(item, column, row);
        }

        /// <summary>
        /// Empties the item's cell; a column left empty is handed to EmptyColumnBehavior.
        /// </summary>
        protected virtual void Remove(IVenueElementKey key, int column, int row)
        {
            SetKeyAtPosition(null, (ushort)column, (ushort)row);
            if (CountNonEmptyCellsInColumn(column) == 0)
            {
                EmptyColumnBehavior(column);
            }
        }

        /// <summary>
        /// An emptied column is removed while more columns than the minimum remain.
        /// </summary>
        protected virtual void EmptyColumnBehavior(int column)
        {
            if (ColumnCount > MinimumColumnCount)
            {
                RemoveColumn((ushort)column);
            }
        }

        #endregion

        #region Events

        protected void RaiseItemMovedEvent(int previousColumn, int previousRow, int newColumn, int newRow)
        {
            var moved = ItemMoved;
            if (moved != null) moved(previousColumn, previousRow, newColumn, newRow);
        }

        protected virtual void RaiseColumnInsertedEvent(int index, ushort rows)
        {
            var inserted = ColumnInserted;
            if (inserted != null) inserted(index, rows);
        }

        protected virtual void RaiseColumnRemovedEvent(ushort index)
        {
            var removed = ColumnRemoved;
            if (removed != null) removed(index);
        }

        #endregion

        #region Saved form

        /// <summary>
        /// Saves the grid: each column with its cells' heights and the keys placed in them.
        /// </summary>
        public override void WriteContentXml(XElement element)
        {
            base.WriteContentXml(element);
            var columns = new XElement("Columns");
            foreach (var column in _venueElementColumns)
            {
                var columnElement = new XElement("Column");
                foreach (var cell in column)
                {
                    var cellElement = new XElement("Cell");
                    cellElement.SetAttributeValue("Height", (cell != null ? cell.HeightUnits : 1.0).ToString(CultureInfo.InvariantCulture));
                    if (cell != null && cell.Key != null) cellElement.Add(cell.Key.ToXml());
                    columnElement.Add(cellElement);
                }
                columns.Add(columnElement);
            }
            element.Add(columns);
        }

        public override void ReadContentXml(XElement element, bool ignoreDevices = false)
        {
            base.ReadContentXml(element, ignoreDevices);
            var columns = element.Element("Columns");
            if (columns == null) return;
            _venueElementColumns = columns.Elements("Column").Select(columnElement =>
                columnElement.Elements("Cell").Select(cellElement =>
                {
                    var keyElement = ignoreDevices ? null : cellElement.Elements().FirstOrDefault();
                    var height = double.Parse((string)cellElement.Attribute("Height") ?? "1", CultureInfo.InvariantCulture);
                    return (IContainerSpaceInfo)new ContainerSpaceInfo(keyElement == null ? null : VenueElementKey.FromXml(keyElement), height);
                }).ToArray()).ToArray();
        }

        #endregion
    }
}
