/*
 * Decides whether going online is allowed, optionally showing warnings to the user.
 */
namespace Foundation.Interfaces
{
    public interface IAVBGoOnlineValidator
    {
        bool CanGoOnline(bool showWarnings);
    }
}
