/*
 * Holds one device role's name, password hash, permission bits and admitted users. User names stay
 * unique within a role. The copy constructor takes the fields of any IDeviceRole but copies users
 * only from another DeviceRole, sharing the same user objects.
 */
using System;
using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;

namespace AccessControl
{
    /// <summary>
    /// The users that one role admits at one device. The role is on for the device while it is a real role.
    /// </summary>
    [Serializable]
    public class DeviceRole : IDeviceRole
    {
        /// <summary>
        /// Starts as Invalid until an index is set, so a new role reports Enabled as false.
        /// </summary>
        private RoleIndex _index = RoleIndex.Invalid;
        private readonly List<ISessionUser> _users = new List<ISessionUser>();

        public DeviceRole()
        {
        }

        public DeviceRole(IDeviceRole inRole)
        {
            _index = inRole.Index;
            RoleName = inRole.RoleName;
            RolePassword = inRole.RolePassword;
            DevicePermissions = inRole.DevicePermissions;
            // Only a DeviceRole's list is reachable here, so a copy from another implementation
            // starts with no users.
            var other = inRole as DeviceRole;
            if (other != null)
            {
                _users.AddRange(other._users);
            }
        }

        public RoleIndex Index { get => _index; set => _index = value; }

        public bool Enabled => _index != RoleIndex.Invalid;

        public string RoleName { get; set; } = string.Empty;

        public IMD5HashPassword RolePassword { get; set; } = new MD5HashPassword(string.Empty);

        public uint DevicePermissions { get; set; }

        public void AddUser(ISessionUser user)
        {
            // A null user, or a name already present, is ignored, so adding twice leaves one
            // entry. Names compare case-sensitively.
            if (user != null && !HasUserName(user.UserName))
            {
                _users.Add(user);
            }
        }

        public bool HasUserName(string userName)
        {
            return _users.Exists(u => u.UserName == userName);
        }

        public void RemoveUserByName(string userName)
        {
            // Removes every entry with that name; a name that is absent changes nothing.
            _users.RemoveAll(u => u.UserName == userName);
        }

        public void RemoveAllUsers()
        {
            _users.Clear();
        }
    }
}
