/*
 * Raises an event asking for ribbon sub-items to be updated.
 */
namespace Foundation.Interfaces
{
    public interface IHaveRibbonSubItemsToUpdate
    {
        event UpdateRibbonSubItemsHandler UpdateRibbonSubItems;
    }
}
