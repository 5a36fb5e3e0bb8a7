namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Asks whether the device that came online at the address conflicts with the venue's device
    /// there; true when a listener handles the conflict.
    /// </summary>
    public delegate bool DeviceConflictDelegate(ushort nodeAddress);
}
