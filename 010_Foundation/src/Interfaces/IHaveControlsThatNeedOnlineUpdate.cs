/*
 * Notifies contained controls when going online and reports a busy state.
 */
namespace Foundation.Interfaces
{
    public interface IHaveControlsThatNeedOnlineUpdate
    {
        void NotifyAllControlsGoingOnline(object controlToNotify);

        bool IsBusy { get; }
    }
}
