/*
 * Names two selection sources: ControlForm (0, the default) and Venue (1).
 */
namespace Foundation.Interfaces
{
    public enum SelectionSourceType
    {
        ControlForm,
        Venue,
    }
}
