/*
 * Declares the login session: the current and admin users, the user and role lists, and whether
 * access control is enabled. Its checks answer GUI-function access, custom panel access or modify
 * rights by form ID, and per-node read or write access, where a byte of node bits goes with each
 * node ID.
 */
using Foundation.Interfaces;
using System.Collections.Generic;

namespace Foundation
{
    public interface ISession
    {
        ISessionUser CurrentUser { get; set; }
        ISessionUser AdminUser { get; }
        List<ISessionUser> UserList { get; }
        List<ISessionRole> RoleList { get; }

        bool IsAccessControlEnabled { get; }
        byte[] RestorableAdminPassword { get; set; }

        bool IsAllowedGuiFunction(GuiFunctionIndexes index);

        bool IsAllowedCustomPanelAccess(string FormId);
        bool IsAllowedCustomPanelModify(string FormId);

        bool IsReadable(ushort NodeId, byte nodeBits);
        bool IsWritable(ushort NodeId, byte nodeBits);
        bool IsAnyUserEmailConfigured();
    }
}
