/*
 * Four subtypes numbered 0 to 3; None is zero, so it is the default.
 */
namespace Foundation.Interfaces
{
    public enum FileLoadReasonSubtype
    {
        None,
        LoadCompleteVenue,
        Test,
        FileLoad,
    }
}
