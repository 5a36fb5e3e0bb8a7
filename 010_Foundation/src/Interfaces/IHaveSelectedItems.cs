/*
 * Returns the current selection as a sequence of untyped objects.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IHaveSelectedItems
    {
        IEnumerable<object> GetSelection();
    }
}
