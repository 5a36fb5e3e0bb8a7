/*
 * Exposes, read-only, the associated panels and whether any device panels are associated.
 */
namespace Foundation.Interfaces
{
    public interface IContainerPanelViewModel
    {
        bool HasAssociatedDevicePanels { get; }
        IAssociatePanels AssociatePanels { get; }
    }
}
