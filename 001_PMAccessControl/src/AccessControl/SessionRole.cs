/*
 * Records one session role as a RoleIndex plus a map from device address to the IDeviceRole that
 * lists that role's users on the device. Queries find the device by address and ask its
 * IDeviceRole about a user name, treating a null entry as a device without users. Devices added by
 * address alone take the current DeviceIndex, so changing DeviceIndex later leaves existing
 * devices unchanged.
 */
using System;
using System.Collections.Generic;
using Foundation;

namespace AccessControl
{
    [Serializable]
    public class SessionRole: ISessionRole
    {
        public SessionRole()
        {
            _roleIndex = RoleIndex.Invalid;
            _deviceList = new Dictionary<ushort, IDeviceRole>();
        }

        public SessionRole(RoleIndex index, ushort deviceAddress)
        {
            _roleIndex = index;
            _deviceList = new Dictionary<ushort, IDeviceRole>();
            // The first device carries the same role index as the session role.
            IDeviceRole newDevice = new DeviceRole();
            newDevice.Index = index;
            _deviceList.Add(deviceAddress, newDevice);
        }

        public SessionRole(ISessionRole inRole)
        {
            _roleIndex = inRole.DeviceIndex;
            _deviceList = new Dictionary<ushort, IDeviceRole>();
            // Each entry is rebuilt through the DeviceRole copy constructor, so the new map holds
            // objects created here rather than the source's.
            foreach (KeyValuePair<ushort, IDeviceRole> kvpair in inRole.DeviceList)
            {
                IDeviceRole newDevice = new DeviceRole(kvpair.Value);
                _deviceList.Add(kvpair.Key, newDevice);
            }
        }

        private const string roleInvalid = "Invalid Role";
        private const string roleAdminName = "Admin";

        private RoleIndex _roleIndex;
        /// <summary>
        /// Keyed by device address, with one IDeviceRole per address; entries added through
        /// AddDevice(address, role) may hold null.
        /// </summary>
        private Dictionary<ushort, IDeviceRole> _deviceList;

        #region IRole Members

        public RoleIndex DeviceIndex { get => _roleIndex; set => _roleIndex = value; }

        public Dictionary<ushort, IDeviceRole> DeviceList => _deviceList;

        public bool RoleHasDevice(ushort deviceAddress)
        {
            if (_deviceList.ContainsKey(deviceAddress))
                return true;
            return false;
        }

        public bool RoleHasUser(string userName)
        {
            var found = false;
            // Stops at the first device whose role lists the name.
            foreach (var kvPair in _deviceList)
            {
                var p = kvPair.Value;
                if (p != null)
                    if (p.HasUserName(userName))
                    {
                        found = true;
                        break;
                    }
            }
            return found;
        }

        public bool RoleHasDeviceAndUser(ushort deviceAddress, string userName)
        {
            var found = false;
            if (_deviceList.ContainsKey(deviceAddress))
            {
                var dev = _deviceList[deviceAddress];
                if (dev != null)
                    if (dev.HasUserName(userName))
                    {
                        found = true;
                    }
            }
            return found;
        }

        public bool RoleEnabled(ushort deviceAddress, string userName)
        {
            // False when the device is absent, its entry is null or it lacks the user; otherwise
            // the device's Enabled flag decides.
            var isEnabled = false;
            if (_deviceList.ContainsKey(deviceAddress))
            {
                var dev = _deviceList[deviceAddress];
                if (dev != null)
                    if (dev.HasUserName(userName))
                    {
                        isEnabled = dev.Enabled;
                    }
            }

            return isEnabled;
        }

        public void AddDevice(ushort deviceAddress)
        {
            // An address already present keeps its entry unchanged.
            if (!_deviceList.ContainsKey(deviceAddress))
            {
                IDeviceRole newDevice = new DeviceRole();
                newDevice.Index = DeviceIndex;
                _deviceList.Add(deviceAddress, newDevice);
            }
        }

        public void AddDevice(ushort deviceAddress, IDeviceRole devRole)
        {
            // The given object is stored as passed and never replaces an existing entry.
            if (!_deviceList.ContainsKey(deviceAddress))
                _deviceList.Add(deviceAddress, devRole);
        }

        public void AddUserToDeviceRole(ushort deviceAddress, ISessionUser user)
        {
            // Creating the device first lets the indexer below find the key instead of throwing
            // KeyNotFoundException.
            if (!_deviceList.ContainsKey(deviceAddress))
            {
                AddDevice(deviceAddress);
            }

            var dev = _deviceList[deviceAddress];
            dev.AddUser(user);
        }

        public IDeviceRole GetDeviceRoleForDevice(ushort deviceAddress)
        {
            // Null when the address is not in the map.
            IDeviceRole dev = null;
            if (_deviceList.ContainsKey(deviceAddress))
            {
                dev = _deviceList[deviceAddress];
            }

            return dev;
        }

        public void RemoveUserFromAllDeviceRoles(string userName)
        {
            // Devices stay in the map even when left without users.
            foreach (KeyValuePair<ushort, IDeviceRole> kvPair in _deviceList)
            {
                var dev = kvPair.Value;
                dev.RemoveUserByName(userName);
            }
        }

        public void RemoveDevice(ushort deviceAddress)
        {
            if (_deviceList.ContainsKey(deviceAddress))
            {
                // An unknown address is ignored; a known one has its users removed before its
                // entry is dropped.
                if(_deviceList[deviceAddress] != null)
                    _deviceList[deviceAddress].RemoveAllUsers();
                _deviceList[deviceAddress] = null;
                _deviceList.Remove(deviceAddress);
            }
        }
        #endregion
    }
}
