using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// This interface provides a contract for a surface control that wants to have
    /// a custom right-click menu. Right-click menu items should generally be prepended
    /// by Copy, Paste, Cut, Duplicate, Delete, and other general oprint menu items.
    /// Therefore, these are provided to the surface object as a parameter when you want
    /// to show them, and false if you don't, that way you can put the surface controls
    /// above, below, or in between default menu items.
    /// </summary>
    public interface IHaveCustomMenu
    {
        /// <summary>
        /// Right-click menu considerations
        /// </summary>
        bool CanShow { get; set; }
        /// <summary>
        /// Defaults are optional, so custom items can sit before, after or among them.
        /// </summary>
        IList<IMenuItem> GetMenuItems(IList<object> defaultMenuItems = null);
        List<string> SupportedMenuItems { get; set; } // null for all, empty list for none, or a list of objects you want the selection handler to look for.
    }
}
