using System;

namespace Storage.Explorer
{
    /// <summary>
    /// The explorer item of a link folder; its ID is the folder's key.
    /// </summary>
    public interface IHiQnetLinkFolderExplorerItem : ILinkContainerExplorerItem, IDisposable
    {
    }
}
