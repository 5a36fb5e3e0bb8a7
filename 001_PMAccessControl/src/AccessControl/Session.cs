using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;

namespace AccessControl
{
    /// <summary>
    /// The users and roles of a venue and the user logged on. Access control is on while the
    /// admin user has a password; while it is off everything is allowed.
    /// </summary>
    [Serializable]
    public class Session : ISession
    {
        private readonly List<ISessionUser> _userList = new List<ISessionUser>();
        private readonly List<ISessionRole> _roleList = new List<ISessionRole>();

        public ISessionUser CurrentUser { get; set; }

        public ISessionUser AdminUser => _userList.FirstOrDefault(u => u.IsAdmin());

        public List<ISessionUser> UserList => _userList;

        public List<ISessionRole> RoleList => _roleList;

        public bool IsAccessControlEnabled
        {
            get
            {
                var admin = AdminUser;
                return admin != null && !MD5HashPassword.IsEmpty(admin.UserPassword.PasswordHash);
            }
        }

        public byte[] RestorableAdminPassword { get; set; }

        public bool IsAllowedGuiFunction(GuiFunctionIndexes index)
        {
            return !IsAccessControlEnabled || (CurrentUser != null && CurrentUser.CanUserDoGuiFunction(index));
        }

        public bool IsAllowedCustomPanelAccess(string FormId)
        {
            return !IsAccessControlEnabled || (CurrentUser != null && (CurrentUser.IsAdmin() || CurrentUser.CustomPanel.GetCustomPanelAccess(FormId)));
        }

        public bool IsAllowedCustomPanelModify(string FormId)
        {
            return !IsAccessControlEnabled || (CurrentUser != null && (CurrentUser.IsAdmin() || CurrentUser.CustomPanel.GetCustomPanelModify(FormId)));
        }

        /// <summary>
        /// nodeBits holds one bit per role (RoleIndex values) that may read the item.
        /// </summary>
        public bool IsReadable(ushort NodeId, byte nodeBits)
        {
            return IsRoleIn(NodeId, nodeBits);
        }

        /// <summary>
        /// nodeBits holds one bit per role (RoleIndex values) that may change the item.
        /// </summary>
        public bool IsWritable(ushort NodeId, byte nodeBits)
        {
            return IsRoleIn(NodeId, nodeBits);
        }

        public bool IsAnyUserEmailConfigured()
        {
            return _userList.Any(u => !string.IsNullOrEmpty(u.EmailID));
        }

        private bool IsRoleIn(ushort nodeId, byte nodeBits)
        {
            if (!IsAccessControlEnabled || (CurrentUser != null && CurrentUser.IsAdmin()))
                return true;
            return CurrentUser != null && ((byte)CurrentUser.GetRoleIndex(nodeId) & nodeBits) != 0;
        }
    }
}
