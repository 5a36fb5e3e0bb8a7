using System;

namespace Foundation.Interfaces
{
    public interface IColumnHeaderViewModel : IDataVirtualizedPanelCell, IDisposable
    {
        /// <summary>
        /// The title for this column.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// The ID of (state variable) that these cells represent. For renaming
        /// the correct column.
        /// </summary>
        ushort ID { get; set; }
    }
}
