/*
 * Declares a single RefreshAfterSuspend callback for implementers to provide.
 */
namespace Foundation
{
    public interface ISuspendActionRefresh
    {
        void RefreshAfterSuspend();
    }
}
