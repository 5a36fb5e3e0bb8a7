namespace Foundation.Interfaces
{
    public interface ISimpleApplication
    {
        /// <summary>
        /// Whether the open venue has changes that are not saved.
        /// </summary>
        bool IsDirty { get; set; }
    }
}
