using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The node manager's change notifications, by the node attribute that changed; the user
    /// entries stand for the four user slots' names, passwords and permissions.
    /// </summary>
    public enum SMaintNames : ulong
    {
        IQV22NODE_USER_NAME = eNmAttributes.UserNameA,
        IQV22NODE_USER_PASSWORDS = eNmAttributes.UserPasswordA,
        IQV22NODE_USER_FUNCTION_PERMISSIONS = eNmAttributes.DevFuncPermsA,
        IQV22NODE_NAME = eNmAttributes.IQV22NODE_NAME,
    }
}
