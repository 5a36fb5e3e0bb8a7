namespace NetworkSynchronization
{
    /// <summary>
    /// The synchronizer factory the network synchronization module registers; the synchronizers
    /// the program uses come from the storage module's ISynchronizeInvoke.
    /// </summary>
    public class ThreadsafeSynchronizerFactory : IThreadsafeSynchronizerFactory
    {
    }
}
