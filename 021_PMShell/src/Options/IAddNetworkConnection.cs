namespace PMShell.Options
{
    /// <summary>
    /// The dialog that adds a network connection to the preferences.
    /// </summary>
    public interface IAddNetworkConnection
    {
    }
}
