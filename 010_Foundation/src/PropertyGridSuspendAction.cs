/*
 * Defers a properties-grid refresh. MarkForRefresh stores the grid in a static field, and later
 * calls replace earlier ones. FinalDispose then refreshes the stored grid once and clears it.
 */
using Foundation.Interfaces;
using System;


namespace Foundation
{
    [Serializable]
    public class PropertyGridSuspendAction : SuspendAction
    {
        private static IPropertiesGrid _propertiesGrid;

        public PropertyGridSuspendAction() :
            base(SuspendActionType.PROPERTY_GRID_REFRESH)
        {}

        public static bool IsSuspended()
        {
            return ActionIsSuspended(SuspendActionType.PROPERTY_GRID_REFRESH);
        }

        public override void FinalDispose()
        {
            // Nothing happens if no grid was marked.
            if(_propertiesGrid != null)
            {
                _propertiesGrid.RefreshGrid();
                _propertiesGrid = null;
            }
        }

        public static void MarkForRefresh(IPropertiesGrid grid)
        {
            _propertiesGrid = grid;
        }
    }
}
