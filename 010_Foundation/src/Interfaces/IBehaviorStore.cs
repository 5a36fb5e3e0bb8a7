/*
 * Looks up behaviors by type enum, and each overload returns the behavior interface that matches
 * its enum; the generic overload takes the key type K for unique ID creation.
 */
namespace Foundation.Interfaces
{
    public interface IBehaviorStore
    {
        IExplorerDisplayNameBehavior GetBehaviorFromStore(ExplorerDisplayNameBehaviorType behaviorType);
        IFSVPathLabelBehavior GetBehaviorFromStore(FSVPathLabelBehaviorType behaviorType);
        IFilterBehavior GetBehaviorFromStore(FilterBehaviorType behaviorType);
        IUniqueIdCreationBehavior<K> GetBehaviorFromStore<K>(IDCreationBehaviorType behaviorType);
    }
}
