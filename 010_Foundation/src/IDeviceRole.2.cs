namespace Foundation
{
    public partial interface IDeviceRole
    {
        void AddUser(ISessionUser user);
    }
}
