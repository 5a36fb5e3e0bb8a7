/*
 * Sets pane visibility for a navigation view model through the given window governor.
 */
namespace Foundation.Interfaces
{
    public interface IControlNavigationVisibility
    {
        void SetPaneVisibility(IWindowGovernor governor, IWindowViewModel navigationViewModel);
    }
}
