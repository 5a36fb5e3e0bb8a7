namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Whether the node collection manager is free or busy with a long job.
    /// </summary>
    public enum Status
    {
        Ready,
        Busy,
    }
}
