namespace RALRAREX.Common
{
    /// <summary>
    /// Represents a SW Device Type
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// The explicit zero keeps this member the default value of the enum.
        /// </summary>
        Soundweb = 0,
    }
}
