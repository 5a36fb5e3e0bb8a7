namespace NetworkSynchronization
{
    /// <summary>
    /// The synchronization view model of an explorer item whose data is not synchronized: it
    /// exposes nothing.
    /// </summary>
    public class NullSynchronizationViewModel
    {
    }
}
