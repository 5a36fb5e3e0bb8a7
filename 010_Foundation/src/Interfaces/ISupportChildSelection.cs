using PMComponents;
using System.Windows;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface exposes functionality required by visual UI Composite Pattern objects to interact with one another. Namely, Wires and Panels use this
    /// to know where objects are located (i.e. those placed on their outside edges).
    /// </summary>
    public interface ISupportChildSelection : ISelectable, IVisible
    {
        /// <summary>
        /// Children exposed so that wires and panels can find where objects are placed.
        /// </summary>
        IEnumerable<IContainerChild> Children { get; }
        SelectionFocus SelectionFocus { get; set; }
        Point GetLocationOfChild(IContainerChild child);
    }
}
