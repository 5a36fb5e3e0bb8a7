/*
 * Disposable view that draws a package of logic indicators, refreshing automatically or on demand.
 * It can be marked for a clean redraw and raises a new-sector event.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IGroupOfLogicIndicatorsView : IDisposable
    {
        void ProvideViewWithNewPackageOfIndicatorsToDraw(IIndicatorPackage indicators);
        void TurnAutoRefreshOn();
        void TurnAutoRefreshOff();
        bool IsAutoRefreshOn { get; }
        void RefreshOnce();
        void MarkForCleanRefresh();

        event NewSectorCreatedDelegate NewSectorCreated;
    }
}
