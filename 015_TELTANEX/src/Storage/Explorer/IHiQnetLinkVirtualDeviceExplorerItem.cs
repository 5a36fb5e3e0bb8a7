namespace Storage.Explorer
{
    /// <summary>
    /// The explorer item of a virtual device that hosts links; the venue tree's copy of each link
    /// sits under it.
    /// </summary>
    public interface IHiQnetLinkVirtualDeviceExplorerItem : ILinkContainerExplorerItem
    {
    }
}
