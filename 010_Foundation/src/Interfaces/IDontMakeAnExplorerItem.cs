namespace Foundation.Interfaces
{
    /// <summary>
    /// An object that gets no item of its own in the explorer.
    /// </summary>
    public interface IDontMakeAnExplorerItem
    {
    }
}
