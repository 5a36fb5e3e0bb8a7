using System;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// An item that can stand in a group (Composite). A plain item gives itself from GetItems; a
    /// group gives its leaves. CompositeGuid names the item in saved group trees.
    /// </summary>
    public interface ICompositable
    {
        Guid CompositeGuid { get; }

        IEnumerable<ICompositable> GetItems();
    }
}
