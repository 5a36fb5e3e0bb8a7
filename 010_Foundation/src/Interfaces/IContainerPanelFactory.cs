/*
 * Declares creating an IAssociatePanels for a given panel to update and releasing that instance
 * again.
 */
namespace Foundation.Interfaces
{
    public interface IContainerPanelFactory
    {
        IAssociatePanels CreateAssociatePanel(IUpdatePanel containerPanelViewModel);
        void Release(IAssociatePanels instance);
    }
}
