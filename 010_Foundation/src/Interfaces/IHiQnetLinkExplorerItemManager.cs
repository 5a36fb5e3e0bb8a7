/*
 * Manages the explorer items for HiQnet links. It handles the Caliburn.Micro
 * ExplorerItemAddedMessage and runs delete, move-to-folder and create-folder actions on the
 * current selection, and it can check whether an item is attached to the root.
 */
using System;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IHiQnetLinkExplorerItemManager : IHandle<ExplorerItemAddedMessage>, IDisposable, IHaveDefaultState, IDependency
    {
        void PerformDeleteOnSelectedExplorerItems();

        void PerformMoveOnSelectedLinkExplorerItemsToFolder();

        void PerformCreateFolderAndMoveOnSelectedExplorerItems();

        bool IsLinkObjectExplorerItemAttachedToRoot(IVenueElementKey explorerItemKey);
    }
}
