namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Orientation of a monitor display
    /// </summary>
    public enum MonitorMode
    {
        /// <summary>Vertical Monitor </summary>
        [System.ComponentModel.Description("Vertical")]
        Vertical = 0,

        /// <summary>Horizontal Monitor </summary>
        [System.ComponentModel.Description("Horizontal")]
        Horizontal = 1
    }
}
