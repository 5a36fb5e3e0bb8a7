namespace Utilities
{
    /// <summary>
    /// What kind of user-made device a device description stands for.
    /// </summary>
    public enum CustomDeviceType
    {
        None,
        Passive,
        Composite,
        Blank,
    }
}
