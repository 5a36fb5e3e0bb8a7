namespace Foundation
{
    /// <summary>
    /// The users a role lets at one device, and whether the role is on for it.
    /// </summary>
    public partial interface IDeviceRole
    {
        RoleIndex Index { get; set; }
        bool Enabled { get; }
        bool HasUserName(string userName);
        void RemoveUserByName(string userName);
        void RemoveAllUsers();
        void AddUser(ISessionUser user);
    }
}
