/*
 * View side of master panels: it holds the presenter and receives added, removed, changed and
 * renamed calls by panel id or name.
 */
namespace Foundation.Interfaces
{
    public interface IMasterPanelsView
    {
        IMasterPanelPresenter MCPPresenter { get; set; }

        void PanelAdded(string newPanelId);
        void PanelRemoved(string panelRemovedId);
        void PanelChanged(string panelChangedId);
        void PanelRenamed(string oldName, string newName);
    }
}
