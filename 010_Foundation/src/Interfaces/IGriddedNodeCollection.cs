using System.Collections.Generic;
using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Node collection laid out in columns of rows; positions are column and row indices.
    /// </summary>
    public interface IGriddedNodeCollection : INodeCollection
    {
        /// <summary>
        /// Column count is a ushort, so column indices range from 0 to 65535.
        /// </summary>
        ushort ColumnCount { get; }

        /// <summary>
        /// Default height of columns
        /// </summary>
        ushort DefaultColumnHeight { get; set; }

        /// <summary>
        /// True when at least one column holds no items.
        /// </summary>
        bool HasEmptyColumns { get; }

        /// <summary>
        /// Floor for RemoveEmptyColumns unless ignoreMinimumColumnCount is set.
        /// </summary>
        int MinimumColumnCount { get; }

        /// <summary>
        /// Jagged array indexed first by column and then by row, so columns may differ in height.
        /// </summary>
        IContainerSpaceInfo[][] ContainerContents { get; set; }

        /// <summary>
        /// Inserts a new column at the given index
        /// </summary>
        /// <param name="index">Position the column goes at</param>
        void InsertColumn(ushort index);

        /// <summary>
        /// Removes a column at the given index
        /// </summary>
        /// <param name="index">Index of column to remove</param>
        bool RemoveColumn(ushort index);

        /// <summary>
        /// Change the size of a column
        /// </summary>
        /// <param name="index">Column with a new size</param>
        /// <param name="rows">New size</param>
        void ResizeColumn(int index, int rows);

        /// <summary>
        /// Gets the row count of a given column
        /// </summary>
        /// <param name="column">Column to get the row count of</param>
        /// <returns>Row count of the column</returns>
        int GetRowCount(int column);

        /// <summary>
        /// The number of cells of all the columns together.
        /// </summary>
        int GetTotalDeviceSlots();

        /// <summary>
        /// Removes all the empty columns
        /// </summary>
        /// <param name="ignoreMinimumColumnCount">True means we should be able to go to 0 columns, False says no, even if empty</param>
        void RemoveEmptyColumns(bool ignoreMinimumColumnCount = false);

        /// <summary>
        /// Returns the indices of empty columns; the list is empty when there are none.
        /// </summary>
        List<ushort> GetLocationsOfEmptyColumns();

        /// <summary>
        /// Looks for the given item in the NodeBox, returns the position if found
        /// </summary>
        /// <param name="itemToFind">Item to find</param>
        /// <param name="foundColumn">Column</param>
        /// <param name="foundRow">Row</param>
        /// <returns>True for found, false for not found</returns>
        bool TryGetItemPosition(IVenueElementKey itemToFind, ref int foundColumn, ref int foundRow);

        /// <summary>
        /// Looks for the given item in the NodeBox, returns the position if found
        /// </summary>
        /// <param name="itemToFind">Item to find</param>
        /// <param name="foundColumn">Column</param>
        /// <param name="foundRow">Row</param>
        /// <param name="foundPosition">Position in column</param>
        /// <returns>True for found, false for not found</returns>
        bool TryGetItemPosition(IVenueItem itemToFind, ref int foundColumn, ref int foundRow, ref int foundPosition);

        /// <summary>
        /// Gives back what venue item is at the given position
        /// </summary>
        /// <param name="column">Column to look for the item</param>
        /// <param name="row">Row to look for the item</param>
        /// <returns>Item at the spot, or null for nothing</returns>
        IVenueItem GetItemAtPosition(int column, int row);

        
        /// <summary>
        /// Gives the keys of the items from left to right, top to bottom.
        /// </summary>
        List<IVenueElementKey> GetKeysSortedByPosition();

        /// <summary>
        /// Key counterpart of GetItemAtPosition.
        /// </summary>
        IVenueElementKey GetKeyAtPosition(int column, int row);

        event ItemAddedDelegate ItemAdded;
        event ItemRemovedDelegate ItemRemoved;
        event ItemMovedDelegate ItemMoved;
        event ColumnInsertedDelegate ColumnInserted;
        event ColumnRemovedDelegate ColumnRemoved;
        /// <summary>
        /// RemovingColumn fires before removal and ColumnRemoved after, both with the same delegate
        /// type.
        /// </summary>
        event ColumnRemovedDelegate RemovingColumn;
        event ColumnResizedDelegate ColumnResized;
    }
}
