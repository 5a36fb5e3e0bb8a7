/*
 * Maps device addresses to device roles for one role index through a dictionary keyed by ushort
 * address. A device can be added with or without an existing role, a user attached to a device's
 * role, and a user name removed from every device role in one call.
 */
using System.Collections.Generic;

namespace Foundation
{
    public interface ISessionRole
    {
        RoleIndex DeviceIndex { get; set; }
        Dictionary<ushort, IDeviceRole> DeviceList { get; }

        bool RoleHasDevice(ushort deviceAddress);
        bool RoleHasUser(string userName);
        bool RoleHasDeviceAndUser(ushort deviceAddress, string userName);
        void AddDevice(ushort deviceAddress);
        void AddDevice(ushort deviceAddress, IDeviceRole devRole);
        void AddUserToDeviceRole(ushort deviceAddress, ISessionUser user);
        IDeviceRole GetDeviceRoleForDevice(ushort deviceAddress);
        void RemoveUserFromAllDeviceRoles(string userName);
        void RemoveDevice(ushort deviceAddress);
    }
}
