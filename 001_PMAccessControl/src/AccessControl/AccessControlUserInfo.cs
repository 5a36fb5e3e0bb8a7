using System;
using System.Collections;
using Foundation;
using Foundation.Interfaces;

namespace AccessControl
{
    /// <summary>
    /// One user as the access control store keeps it: name, password hash, custom panel rights,
    /// one flag per GUI function (in GuiFunctionIndexes order; a shorter list was stored by an
    /// older version) and the role the user has on each node.
    /// </summary>
    [Serializable]
    public class AccessControlUserInfo
    {
        public string userName;
        public byte[] passwordHash;
        public bool IsStartupPanelHome;
        public bool IsDefaultUser;
        public string customPanelStartup;
        public Hashtable CustomPanelAllowedList;
        public Hashtable CustomPanelModifyList;
        public bool[] guiFunctions = new bool[0];
        public RoleNodeInfo[] deviceRoles = new RoleNodeInfo[0];
        public bool AutoLogOffOnWindowsLock;
        public bool AutoLogOffOnRemoteDesktopStopped;
        public AutoLogOffTimeOutTime AutoLogOffTimeOutTime;
    }

    /// <summary>
    /// The role a user has on one node.
    /// </summary>
    [Serializable]
    public struct RoleNodeInfo
    {
        public ushort node;
        public RoleIndex role;
    }
}
