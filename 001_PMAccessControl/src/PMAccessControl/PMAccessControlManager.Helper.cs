/*
 * Decides whether the GUI may offer a function, using the current user and that user's permission
 * tree, both held by the access-control manager singleton.
 */
namespace PMAccessControl
{
    public static class PMAccessControlHelper
    {
        public static bool IsGUIFunctionAllowed(PMAccessFunctions function)
        {
            var accessControlMgr = PMAccessControlManager.Instance;
            if (accessControlMgr == null)
            {
                return false;
            }
            // No logged-in user allows every function, while no manager instance allows none.
            var user = accessControlMgr.CurrentUser;
            if (user == null)
            {
                return true;
            }
            // A user without a permission tree gets false, and the && stops before the lookup
            // would touch that null tree.
            return IsAccessControlEnabled && accessControlMgr.CurrentUser.UserPermissions.IsPermissionAllowed(function);
        }

        public static bool IsAccessControlEnabled
        {
            get
            {
                var accessControlMgr = PMAccessControlManager.Instance;
                if ((accessControlMgr != null)
                     && (accessControlMgr.CurrentUser != null)
                     && (accessControlMgr.CurrentUser.UserPermissions != null))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
