/*
 * Declares the view paired with ICustomPanelsPresenter. It holds its presenter, can be cleared,
 * and is told by FormId when a panel is added, removed, changed or renamed.
 */
using Utilities;

namespace Foundation.Interfaces
{
    public interface ICustomPanelsView
    {
        ICustomPanelsPresenter CCPPresenter { get; set; }
        void ClearView();
        void PanelAdded(FormId newPanelFormId);
        void PanelRemoved(FormId panelRemovedId);
        void PanelChanged(FormId panelChangedId);
        void PanelNameChanged(FormId panelChangedId, string newName);
    }
}
