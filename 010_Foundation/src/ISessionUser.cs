/*
 * Declares one user: name, password hash holder, custom panel settings, email address and
 * frequency, event filter store, and login and auto log-off options. GUI-function access is kept
 * per function, can be set or reset to default, and is announced through GuiFunctionAccessChanged.
 * Per node it keeps two RoleIndex values, a configured one and an authenticated one, and each
 * setter returns a bool. ReaddressRole takes an old and a new node address.
 */
using Foundation.Interfaces;

namespace Foundation
{
    public interface ISessionUser
    {
        string UserName { get; set; }
        IMD5HashPassword UserPassword { get; }
        ISessionCustomPanel CustomPanel { get; }

        string EmailID { get; set; }
        FrequencyData EmailFrequencyData { get; set; }
        IEventFilterUserStore UserEventFilterStore { get; set; }

        bool IsAdmin();
        void ClearPassword();
        void ClearRoles();

        void Authenticate(ushort nodeAddress);

        void SetGuiFunction(GuiFunctionIndexes allowedFunction, bool value);
        bool CanUserDoGuiFunction(GuiFunctionIndexes allowedFunction);
        RoleIndex GetRoleIndex(ushort nodeId);
        bool SetRoleIndex(ushort nodeId, RoleIndex roleIndex);
        RoleIndex GetAuthenticatedRoleIndex(ushort nodeId);
        bool SetAuthenticatedRoleIndex(ushort nodeId, RoleIndex roleIndex);
        void ReaddressRole(ushort nodeAddressOld, ushort nodeAddressNew);

        bool IsStartUpPanelHome { get; set; }
        string StartupPanel { get; set; }

        event GuiFunctionAccessChangedEventHandler GuiFunctionAccessChanged;
        void SetGuiFunctionToDefault(GuiFunctionIndexes guiFunction);

        bool IsDefaultUser { get; set; }

        bool IsLoggedIn { get; set; }

        bool AutoLogOffOnWindowsLock { get; set; }
        bool AutoLogOffOnRemoteDesktopStopped { get; set; }
        AutoLogOffTimeOutTime AutoLogOffTimeOutTime { get; set; }
    }
}
