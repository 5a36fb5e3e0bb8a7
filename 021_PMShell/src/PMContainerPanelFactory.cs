/*
 * Creates panel associators through the composition root, passing the container panel view model
 * as the constructor argument named containerPanelViewModel, and releases them back through the
 * root.
 */
namespace PMShell
{
    using System;
    using Foundation.Interfaces;
    using Interfaces;

    public class PMContainerPanelFactory : IContainerPanelFactory
    {
        public IAssociatePanels CreateAssociatePanel(IUpdatePanel containerPanelViewModel)
        {
            return PMCompositionRoot.Instance.Resolve(typeof(IAssociatePanels),
                new Tuple<string, object>("containerPanelViewModel", containerPanelViewModel)) as IAssociatePanels;
        }

        public void Release(IAssociatePanels instance)
        {
            PMCompositionRoot.Instance.Release(instance);
        }
    }
}
