namespace Storage.Explorer
{
    /// <summary>
    /// The explorer item of a state variable attached to a link.
    /// </summary>
    public interface IHiQnetLinkAttachedSVExplorerItem : IHiQnetLinkAttachedHiQnetThingExplorerItem
    {
    }
}
