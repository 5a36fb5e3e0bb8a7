using System;
using System.Collections.Generic;

namespace TELTANEX.VALRIBEX.Components
{
    /// <summary>
    /// Something the panel designer can group: a single control or a group of them. Groups nest;
    /// each item names the group it sits in by that group's Guid (Guid.Empty at the top level).
    /// </summary>
    public interface IGroupable
    {
        Guid ParentGuid { get; set; }

        /// <summary>
        /// The single controls in this item: itself for a control, every control below it for a
        /// group.
        /// </summary>
        IEnumerable<IGroupable> GetDiscreteItems();

        /// <summary>
        /// Dissolves this group into the group around it and returns the items it held; a single
        /// control has nothing to release.
        /// </summary>
        List<IGroupable> Ungroup();
    }

    /// <summary>
    /// A single control that can be grouped.
    /// </summary>
    public interface IDiscreetGroupable : IGroupable
    {
    }
}
