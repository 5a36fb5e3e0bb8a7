using Foundation.Interfaces;

namespace Foundation
{
    /// <summary>
    /// What the role puts in its user slot on the device: the name, the password and the
    /// permissions the device grants it.
    /// </summary>
    public partial interface IDeviceRole
    {
        string RoleName { get; set; }
        IMD5HashPassword RolePassword { get; set; }
        uint DevicePermissions { get; set; }
    }
}
