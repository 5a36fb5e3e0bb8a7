namespace Foundation.Interfaces
{
    /// <summary>
    /// Kind of a device that is not a plain product; the device info file names it by these
    /// names.
    /// </summary>
    public enum CustomDeviceType
    {
        None,
        Passive,
        Composite,
        Blank,
    }
}
