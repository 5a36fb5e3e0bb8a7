/*
 * Wirable view model that is told the dock index whose arrow was clicked.
 */
namespace Foundation.Interfaces
{
    public interface ICareAboutArrowClicks : IWirableViewModel
    {
        void AnArrowWasClicked(int dockIndex);
    }
}
