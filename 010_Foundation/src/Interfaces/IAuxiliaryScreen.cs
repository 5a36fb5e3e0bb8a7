namespace Foundation.Interfaces
{
    /// <summary>
    /// A window beside the main documents, that hides when it may not be shown.
    /// </summary>
    public interface IAuxiliaryScreen
    {
        /// <summary>
        /// Whether the view should be shown at this time.
        /// </summary>
        bool CanShow { get; set; }
    }
}
