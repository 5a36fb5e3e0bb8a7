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
        DefaultUser,
        /// <summary>
        /// A user other than the default one logged on with the right password.
        /// </summary>
        LoggedOn,
        /// <summary>
        /// No valid user name and password were entered.
        /// </summary>
        Failed
    }
}
