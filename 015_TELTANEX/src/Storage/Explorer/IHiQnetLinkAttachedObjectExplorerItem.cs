namespace Storage.Explorer
{
    /// <summary>
    /// The explorer item of an object attached to a link.
    /// </summary>
    public interface IHiQnetLinkAttachedObjectExplorerItem : IHiQnetLinkAttachedHiQnetThingExplorerItem
    {
    }
}
