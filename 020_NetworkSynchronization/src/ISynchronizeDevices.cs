namespace NetworkSynchronization
{
    /// <summary>
    /// The synchronization view model of a device: sends the design to the device.
    /// </summary>
    public interface ISynchronizeDevices
    {
        void Send();
    }
}
