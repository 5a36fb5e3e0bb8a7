/*
 * Chooses whether lasso selection applies while dragging (0) or after (1).
 */
namespace Foundation
{
	public enum LassoSelectionTypes
	{
        SELECT_WHILE_DRAGGING,
        SELECT_AFTER_DRAGGING
	}
}
