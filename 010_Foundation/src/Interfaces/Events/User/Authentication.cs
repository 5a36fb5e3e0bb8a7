namespace Foundation.Interfaces.Events.User
{
    /// <summary>
    /// How the user is asked to authenticate.
    /// </summary>
    public enum AuthenticationMode
    {
        Login
    }

    /// <summary>
    /// The outcome of an authentication.
    /// </summary>
    public enum AuthenticationResult
    {
        DefaultUser
    }
}
