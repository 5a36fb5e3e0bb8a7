/*
 * Interaction modes, from at rest through making, selecting, editing, duplicating and deleted.
 */
namespace PMComponents.ViewModels
{
    public enum Modes
    {
        AtRest = 0,
        MakeNew = 1,
        Selecting = 2,
        Editing = 3,
        Duplicating = 4,
        Deleted = 5,
    }
}
