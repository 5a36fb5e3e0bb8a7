/*
 * Surface object that collects single logic indicators. The loaded view is handed in, and the
 * object reports indicator changes and whether the view needs a manual refresh.
 */
namespace Foundation.Interfaces
{
    public interface IGroupOfLogicIndicatorsViewModel : ISurfaceObject
    {
        void AddIndicator(ISingleLogicIndicatorViewModel indicator);
        void RemoveIndicator(ISingleLogicIndicatorViewModel indicator);
        void ViewIsLoaded(IGroupOfLogicIndicatorsView view);
        void NotifyThatIndicatorHasChanged();

        bool ViewNeedsManualRefresh { get; }
    }
}
