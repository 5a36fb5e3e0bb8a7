/*
 * Defers explorer sorting and filter refresh while VE refresh is suspended. MarkForSort and
 * MarkForRefresh store the latest explorer in static fields. FinalDispose sorts first, then
 * refreshes the filter unless some instance was created with allowRefresh false, and finally
 * allows refresh again.
 */
using Foundation.Interfaces;
using System;

namespace Foundation
{
    [Serializable]
    public class VERefreshSuspendAction : SuspendAction
    {
        static IExplorer _explorer = null;
        static IExplorer _explorerSort = null;
        static bool _allowRefresh = true;

        public VERefreshSuspendAction(bool allowRefresh = true)
            : base(SuspendActionType.VE_REFRESH)
        {
            // Once any instance passes false, later instances cannot switch refresh back on; only
            // FinalDispose resets it.
            if (_allowRefresh)
            {
                _allowRefresh = allowRefresh;
            }
        }

        public override void FinalDispose()
        {
            if (_explorerSort != null)
            {
                _explorerSort.Sort();
            }
            // When refresh is blocked, the explorer stays marked and is refreshed by a later
            // FinalDispose that allows it.
            if(_explorer != null && _allowRefresh)
            {
                _explorer.RefreshFilter();
                _explorer = null;
            }

            _allowRefresh = true;
        }

        public static bool IsSuspended()
        {
            return ActionIsSuspended(SuspendActionType.VE_REFRESH);
        }

        public static void MarkForRefresh(IExplorer explorer)
        {
            _explorer = explorer;
        }

        public static void MarkForSort(IExplorer explorer)
        {
            _explorerSort = explorer;
        }
    }
}
