namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The queue of device synchronisation requests. While Suspended is set (a prompt is up) no
    /// request is taken off the queue. OtherPopupNeeded holds the bits of device prompts put off
    /// (2: flash, 4: reboot).
    /// </summary>
    public interface ISyncItemCollection
    {
        bool Suspended { get; set; }
        uint OtherPopupNeeded { get; set; }
        void Add(SyncItem item);
        void NetworkStateChanged(bool active);
        void Shutdown();
    }
}
