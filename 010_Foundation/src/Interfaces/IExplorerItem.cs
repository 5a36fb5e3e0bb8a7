namespace Foundation.Interfaces
{
    /// <summary>
    /// An explorer tree item designated by a key of type T.
    /// </summary>
    public interface IExplorerItem<T> : IUniqueDesignation<T>
    {
    }
}
