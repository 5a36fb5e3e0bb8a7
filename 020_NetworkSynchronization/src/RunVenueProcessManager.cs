namespace NetworkSynchronization
{
    /// <summary>
    /// The run-venue process manager the network synchronization module registers; run-venue
    /// mode itself is kept by the state machine and the run-show ribbon.
    /// </summary>
    public class RunVenueProcessManager : IRunVenueProcessManager
    {
    }
}
