/*
 * Raises events as master panels are added, changed, renamed or removed. PanelRemoving is declared
 * alongside PanelRemoved as a separate event.
 */
namespace Foundation.Interfaces
{
    public interface IMasterPanelNotification
    {
        event MasterPanelChanged PanelAdded;
        event MasterPanelChanged PanelRemoving;
        event MasterPanelChanged PanelRemoved;
        event MasterPanelRenamed PanelRenamed;
        event MasterPanelChanged PanelChanged;

        void RemoveReferences(object o);
    }
}
