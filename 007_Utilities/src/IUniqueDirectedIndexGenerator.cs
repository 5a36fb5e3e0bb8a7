using System;
using System.Collections.Generic;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Hands out unique indices from a range, in ascending or descending order.
    /// </summary>
    public interface IUniqueDirectedIndexGenerator : ILinqXml
    {
        Int32 NextAvailableIndex { get; }
        Boolean IsFull { get; }
        Int32 TakeNextAvailableIndex();
        Boolean TryTakeNextAvailableIndex(out Int32 index);
        Boolean TryTakeIndex(Int32 index);
        Boolean TryTakeIndices(IEnumerable<Int32> indices);
        void ReleaseIndex(Int32 index);
        void ReleaseIndices(IEnumerable<UInt16> indices);
        void Reset();
    }

    /// <summary>
    /// An index generator kept in a model store under its key, whose takes and releases go on the
    /// undo list.
    /// </summary>
    public interface IUniqueDirectedIndexGeneratorWithUndo : IUniqueDirectedIndexGenerator, IDisposable
    {
        IVenueElementKey Key { get; set; }
        Int32 TakeNextAvailableIndexWithUndo();
        void ReleaseIndexWithUndo(Int32 index);
    }

    /// <summary>
    /// Objects of the model kept by key, so that undo commands find them again by the key alone.
    /// </summary>
    public interface IModelStore
    {
        void Add(IVenueElementKey key, object item);
        object Get(IVenueElementKey key);
        void Remove(IVenueElementKey key);
    }
}
