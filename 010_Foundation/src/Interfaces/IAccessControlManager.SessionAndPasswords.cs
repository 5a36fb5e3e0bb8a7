namespace Foundation.Interfaces
{
    public partial interface IAccessControlManager
    {
        /// <summary>
        /// The session of the user logged on; null when access control has none.
        /// </summary>
        ISession CurrentSessionAccessor { get; }
        /// <summary>
        /// Gives the device the password set for it offline, as its online password.
        /// </summary>
        void UpdateOnlinePasswordFromOfflinePassword(INode node);
    }
}
