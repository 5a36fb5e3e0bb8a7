using System;
using Infragistics.Windows.Ribbon;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Shows or hides ribbon groups according to application modes.
    /// </summary>
    public interface IGroupVisibilityBinder
    {
        /// <summary>
        /// Notifies the binder that the given set of modes should control the visibility of the group
        /// </summary>
        /// <param name="modes">Modes to watch for changes on by the binder.</param>
        /// <param name="group">Group that will have its visibility changed</param>
        void BindGroupToModes(List<Enum> modes, RibbonGroup group);

        /// <summary>
        /// Removes any modes that are currently bound to the group
        /// </summary>
        /// <param name="group">Group to remove modes from being bound to</param>
        void RemoveBoundGroupForever(RibbonGroup group);
    }
}
