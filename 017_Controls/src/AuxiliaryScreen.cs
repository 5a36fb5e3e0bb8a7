namespace Controls
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Caliburn.Micro;
    using Foundation.Interfaces;
    using Utilities;

    /// <summary>
    /// A base class for screens that are docked to the left or right of Designer in Visual Mode.  
    /// This ensures a common interface and gives the implementing class the ability to determine
    /// whether or not the view should be shown at that time.
    /// </summary>
    public abstract class AuxiliaryScreen : Screen, IAuxiliaryScreen, IHaveCustomMenu
    {
        /// <summary>
        /// Initializes a new instance of the AuxiliaryScreen class.
        /// </summary>
        public AuxiliaryScreen()
        {
            // Screens start shown; subclasses clear CanShow to hide themselves.
            this.CanShow = true;
            // Defaults the allowed context menu items to the shared auxiliary-screen list.
            SupportedMenuItems = TeltaNexApplication.SUPPORTED_AUXILIARY_SCREEN_CONTEXTMENU_ITEMS;
        }

        #region IAuxiliaryScreen

        /// <summary>
        /// Gets a value indicating whether or not the view should be shown at this time.
        /// </summary>
        [Browsable(false)]
        public bool CanShow { get; set; }

        #endregion IAuxiliaryScreen

        /// <summary>
        /// Gets a list of strings that are context menu item names that this class will allow to be displayed.
        /// </summary>
        [Browsable(false)]
        public List<string> SupportedMenuItems { get; set; }

        /// <summary>
        /// Updates list of context menu items that aren't supported by this screen by settings the
        /// visibility to Visibility.Collapsed
        /// </summary>
        /// <param name="defaultMenuItems">Menu items as they are created by the ContextMenuManager</param>
        /// <returns>The filtered list of menu items for use by the ContextMenuManager</returns>
        public virtual IList<IMenuItem> GetMenuItems(IList<object> defaultMenuItems = null)
        {
            // Passes the menu items through with only the names in SupportedMenuItems left
            // visible.
            return CustomMenuHelper.GetMenuItems(defaultMenuItems, SupportedMenuItems);
        }
    }
}
