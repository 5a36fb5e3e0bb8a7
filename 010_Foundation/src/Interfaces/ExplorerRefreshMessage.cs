namespace Foundation.Interfaces
{
    /// <summary>
    /// Tells the explorers that the names or contents of their items have changed.
    /// </summary>
    public class ExplorerRefreshMessage
    {
    }
}
