namespace Foundation.Interfaces
{
    /// <summary>
    /// Access control: the current session and what it may do.
    /// </summary>
    public partial interface IAccessControlManager
    {
        /// <summary>
        /// Whether the access control data saved with the venue lets it go online.
        /// </summary>
        bool SerializedCanGoOnline { get; }
        bool IsAllowedDeviceFunction(ushort nodeAddress, eNmPermissions permission);
    }

    /// <summary>
    /// Where the program's access control manager is found.
    /// </summary>
    public static class AccessControlProvider
    {
        public static IAccessControlManager Manager { get; set; }
    }

    /// <summary>
    /// Device functions that access control grants per device.
    /// </summary>
    public enum eNmPermissions
    {
        EmplaceNodeAddresser,
    }
}
