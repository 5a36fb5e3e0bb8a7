using System.Windows.Forms;
using Caliburn.Micro;
using Foundation.Interfaces.Events.Messages.Base;
using Foundation.Interfaces.Events.Messages;

namespace Foundation.Interfaces
{
    /// <summary>
    /// System wide functions that are consumed by SOS for common operations across the SIG suite.
    /// </summary>
    public interface ISystemFunctions : IDependency
    {
        /// <summary>
        /// ExitCode is the process exit code reported when the application closes.
        /// </summary>
        void CloseApp(int ExitCode);
        void SaveAsFile();
        void LogoutMainForm();
        /// <summary>
        /// logOutReason records why the user was logged out automatically.
        /// </summary>
        void AutoLogoutUser(AccessControlLogOutReason logOutReason);
        Events.User.AuthenticationResult AuthenticateAndChangeUser(Events.User.AuthenticationMode authMode);

        NotifyIcon AdlerTrayNotifyIcon { get; }

    }
}
