/*
 * Defers one selection refresh. MarkForRefresh keeps the latest target in a static field, and
 * FinalDispose calls RefreshAfterSuspend on it once and clears the field.
 */
using System;


namespace Foundation
{
    [Serializable]
    public class SelectionSuspendAction : SuspendAction
    {
        private static ISuspendActionRefresh _selection;

        public SelectionSuspendAction() :
            base(SuspendActionType.SELECTION_REFRESH) 
        { }

        public static bool IsSuspended()
        {
            return ActionIsSuspended(SuspendActionType.SELECTION_REFRESH);
        }

        public override void FinalDispose()
        {
            if(_selection != null)
            {
                _selection.RefreshAfterSuspend();
                _selection = null;
            }
        }

        /// <summary>
        /// Each call replaces the previous target, so only the last one marked is refreshed.
        /// </summary>
        public static void MarkForRefresh(ISuspendActionRefresh grid)
        {
            _selection = grid;
        }
    }
}
