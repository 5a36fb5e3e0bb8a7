using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace AccessControl
{
    /// <summary>
    /// Keeps the access session of the venue: a new session holds only the admin user with no
    /// password (access control off); a venue file's "DataAccessControl" entry brings its users.
    /// Every change of session is published as a SessionChangedMessage.
    /// </summary>
    public class AccessControlManager : IAccessControlManager, IHaveDefaultState
    {
        public const string AcmVersion = "1.0.0.1";

        private static AccessControlManager _instance;

        private readonly IEventAggregator _eventAggregator;

        private Session _session;

        private AccessControlManager(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public static AccessControlManager Instance => _instance;

        public static void CreateInstance(IEventAggregator eventAggregator, INodeAggregator nodeAggregator)
        {
            if (_instance != null)
            {
                TelnetLog.Fail("Access Control Manager instance has already been set before.");
            }
            _instance = new AccessControlManager(eventAggregator);
            CreateNewSession();
        }

        public static void DestroyInstance()
        {
            _instance = null;
        }

        public static Session CurrentSession => _instance?._session;

        /// <summary>
        /// True when the session has a user that logs on without a prompt.
        /// </summary>
        public static bool HasDefaultUser => CurrentSession != null && CurrentSession.UserList.Any(u => u.IsDefaultUser);

        public static void CreateNewSession()
        {
            var session = new Session();
            session.UserList.Add(new SessionUser(SessionUser.ADMIN_USER_NAME, string.Empty));
            session.CurrentUser = session.AdminUser;
            SetSession(session);
        }

        /// <summary>
        /// Reads the users saved with the venue: a "DataAccessControl" element holding the
        /// base-64 binary list of AccessControlUserInfo. With access control on, the current user
        /// is the default user, if any, until someone logs on.
        /// </summary>
        public static bool FromXml(XmlTextReader xmlTextReader)
        {
            try
            {
                if (xmlTextReader.Name != "DataAccessControl" || xmlTextReader.GetAttribute("Version") != AcmVersion || xmlTextReader.IsEmptyElement)
                {
                    return false;
                }
                xmlTextReader.ReadStartElement("DataAccessControl");
                byte[] data = Convert.FromBase64String(xmlTextReader.ReadElementString("AccessControlData"));
                AccessControlUserInfo[] users;
                using (var stream = new MemoryStream(data))
                {
                    users = (AccessControlUserInfo[])new BinaryFormatter().Deserialize(stream);
                }

                var session = new Session();
                foreach (var user in users)
                {
                    session.UserList.Add(new SessionUser(user));
                }
                session.CurrentUser = session.IsAccessControlEnabled ? session.UserList.FirstOrDefault(u => u.IsDefaultUser) : session.AdminUser;
                SetSession(session);
                return true;
            }
            catch (Exception ex)
            {
                TelnetLog.Assert(false, "Unable to read in access control information from xml document.  Error was:  " + ex.Message);
                return false;
            }
        }

        private static void SetSession(Session session)
        {
            if (_instance == null)
            {
                return;
            }
            _instance._session = session;
            _instance._eventAggregator?.Publish(new SessionChangedMessage(), null);
        }

        public ISession CurrentSessionAccessor => _session;

        /// <summary>
        /// Whether the session read with the venue lets its user go online.
        /// </summary>
        public bool SerializedCanGoOnline => _session == null || _session.IsAllowedGuiFunction(GuiFunctionIndexes.ONLINE_VALIDATION);

        /// <summary>
        /// Device functions need the admin role on the device.
        /// </summary>
        public bool IsAllowedDeviceFunction(ushort nodeAddress, eNmPermissions permission)
        {
            var user = _session?.CurrentUser;
            return _session == null || !_session.IsAccessControlEnabled
                   || (user != null && (user.IsAdmin() || user.GetRoleIndex(nodeAddress) == RoleIndex.RoleAdmin));
        }

        /// <summary>
        /// The roles set for the device offline become the roles its users hold online.
        /// </summary>
        public void UpdateOnlinePasswordFromOfflinePassword(INode node)
        {
            if (_session == null || node == null)
            {
                return;
            }
            foreach (var user in _session.UserList)
            {
                user.Authenticate(node.Address);
            }
        }

        public void RevertToDefault()
        {
            CreateNewSession();
        }
    }
}
