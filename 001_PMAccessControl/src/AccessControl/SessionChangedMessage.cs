using Foundation.Interfaces;

namespace AccessControl
{
    /// <summary>
    /// Published whenever the access session changes: a user logs in or out, or a user is set,
    /// replaced or cleared.
    /// </summary>
    public class SessionChangedMessage : ISessionChangedMessage
    {
    }
}
