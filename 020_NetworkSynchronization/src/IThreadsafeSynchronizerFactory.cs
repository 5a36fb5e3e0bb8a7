namespace NetworkSynchronization
{
    /// <summary>
    /// Registered with the network synchronization services; nothing in the program asks it for
    /// anything.
    /// </summary>
    public interface IThreadsafeSynchronizerFactory
    {
    }
}
