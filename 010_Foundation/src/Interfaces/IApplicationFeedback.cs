/*
 * Channel for user-facing feedback: status text, username text, online and total device counts,
 * wait cursor and its restore, catastrophic and information messages, and device name lookup by
 * address.
 */
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface IApplicationFeedback
    {
        void SetStatus(string status);
        void UpdateUsernameText();
        void SetDeviceCountText(int onlineCount, int totalCount);
        void SetWaitCursor();
        void RestoreCursor();
        void DisplayCatastrophic(string catastrophicMessage, string caption);
        string GetDeviceName(ushort deviceAddress);
        void ShowInformation(string message, string title);
    }
}
