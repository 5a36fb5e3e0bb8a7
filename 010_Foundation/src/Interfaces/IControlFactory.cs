using System.Collections.Generic;
using Foundation.Interfaces.Panels;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    ///  manages all controls created by our control factories
    /// </summary>
    public interface IControlFactory
    {
        /// <summary>
        /// Builds a sorter over the list, with each item shown by the given display-name function.
        /// </summary>
        IGenericSortingViewModel<T> MakeGenericSorter<T>(List<T> sortedItems, System.Func<T, string> getDisplayNameForItem) where T : class;
    }
}
