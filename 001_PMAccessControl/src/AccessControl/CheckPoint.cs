/*
 * Static gatekeepers that callers consult before GUI, custom panel or device actions. Each check
 * forwards to the manager's current session or instance and answers true when there is none, so
 * code running before CreateInstance or after DestroyInstance is not blocked.
 */
using Foundation;
using Foundation.Interfaces;

namespace AccessControl
{
    /// <summary>
    /// The access checks of the current session; with no session everything is allowed.
    /// </summary>
    public static class CheckPoint
    {
        public static ISession CurrentSession => AccessControlManager.CurrentSession;

        public static bool IsAccessControlEnabled()
        {
            return CurrentSession != null && CurrentSession.IsAccessControlEnabled;
        }

        public static bool IsAllowedGuiFunction(GuiFunctionIndexes index)
        {
            return CurrentSession == null || CurrentSession.IsAllowedGuiFunction(index);
        }

        public static bool IsAllowedCustomPanelAccess(string formId)
        {
            return CurrentSession == null || CurrentSession.IsAllowedCustomPanelAccess(formId);
        }

        /// <summary>
        /// Unlike the other checks, this asks the manager instance rather than the session, because
        /// the device rule (admin user, or admin role on the node) lives on the manager.
        /// </summary>
        public static bool IsAllowedDeviceFunction(ushort nodeAddress, eNmPermissions permission)
        {
            return AccessControlManager.Instance == null || AccessControlManager.Instance.IsAllowedDeviceFunction(nodeAddress, permission);
        }
    }
}
