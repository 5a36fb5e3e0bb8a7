namespace PMShell
{
    using Foundation.Interfaces;
    using Interfaces;

    public class PMContainerPanelFactory : IContainerPanelFactory
    {
        public void Release(IAssociatePanels instance)
        {
            // Releasing through the root removes the panel from leak tracking as well.
            PMCompositionRoot.Instance.Release(instance);
        }
    }
}
