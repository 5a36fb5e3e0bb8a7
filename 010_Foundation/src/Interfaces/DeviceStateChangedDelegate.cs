namespace Foundation.Interfaces
{
    /// <summary>
    /// Raised when the state of the devices a state logic watches has changed.
    /// </summary>
    public delegate void DeviceStateChangedDelegate();
}
