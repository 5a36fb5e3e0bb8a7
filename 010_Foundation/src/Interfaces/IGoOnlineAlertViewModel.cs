/*
 * Alert view model that reports only whether muting is currently allowed.
 */
using Foundation;

namespace Foundation.Interfaces
{
    public interface IGoOnlineAlertViewModel
    {
        bool CanMute { get; }
    }
}
