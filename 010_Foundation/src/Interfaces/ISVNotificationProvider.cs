namespace Foundation.Interfaces
{
    /// <summary>
    /// Notifies of state variable changes; the device toolboxes take it on construction.
    /// </summary>
    public interface ISVNotificationProvider
    {
    }
}
