/*
 * Callback signature that receives only a panel's new name and returns nothing.
 */
namespace ControlPanels
{
    public delegate void NotifyPanelNameChangedHandler(string newName);
}
