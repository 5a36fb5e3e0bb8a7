/*
 * Kinds of undo-history change, including a dirty-state notice.
 */
namespace Foundation
{
    public enum CaretakerChanges
    {
        Add,
        Undo,
        Redo,
        Clear,
        IsDirty,
    }
}
