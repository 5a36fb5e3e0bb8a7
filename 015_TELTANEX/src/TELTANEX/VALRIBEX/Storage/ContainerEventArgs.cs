using System;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Event data of NodeCollectionManager.CollectionDataChanged, raised when a container's data
    /// changes.
    /// </summary>
    public class ContainerEventArgs : EventArgs
    {
    }
}
