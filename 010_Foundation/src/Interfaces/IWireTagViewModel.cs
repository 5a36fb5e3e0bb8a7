/*
 * Contract for a wire-tag view model: highlight or clear its group, and list the group members
 * removed along with given keys.
 */
namespace Foundation.Interfaces
{
    using System.Collections.Generic;

    public interface IWireTagViewModel : IWirableViewModel
    {
        void HighlightAllWireTagsInGroupAndUnhilightAllOthers();
        void UnhighlightAllWireTagsInGroup();

        List<IWireTagViewModel> GetAllBuddiesWhichWillBeRemovedOnDelete(HashSet<IVenueElementKey> keysBeingRemoved);
    }
}
