namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Kinds of change a virtual device reports through its object change notification.
    /// </summary>
    public enum VirtualDeviceChangeTypes : ulong
    {
        VirtualDeviceChildrenChanged = 0x1,
    }
}
