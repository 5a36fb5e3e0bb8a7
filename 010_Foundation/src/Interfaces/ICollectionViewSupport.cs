/*
 * Comparable explorer support that reports filter matches, whether it can be selected and whether
 * its children are sorted.
 */
using System;

namespace Foundation.Interfaces
{
    public interface ICollectionViewSupport : IComparable
    {
        bool IsFiltered(ExplorerFilter filter);
        bool IsSelectable { get; }
        bool AreChildrenSorted { get; }
    }
}
