/*
 * Provides a virtual device node that holds links, built on ObjectExplorerItem with the same
 * constructor arguments. It reports its children as sorted and overrides Populate with an empty
 * body, so the base population step never runs for this item.
 */
using Foundation.Interfaces;

using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace Storage.Explorer
{
    public class HiQnetLinkVirtualDeviceExplorerItem
        : ObjectExplorerItem,
          IHiQnetLinkVirtualDeviceExplorerItem
    {
        public HiQnetLinkVirtualDeviceExplorerItem(IObjectExplorerItemData data,
                                                   IDeviceExplorerItem item,
                                                   IWindowGovernor windowGovernor,
                                                   IPreferences preferences,
                                                   IStateMachine stateMachine)
        : base(data, item, windowGovernor, preferences, stateMachine)
        {
        }

        #region Overrides - Implemenation

        /// <summary>
        /// Tells the tree that children are ordered, which the links' own CompareTo supplies.
        /// </summary>
        public override bool AreChildrenSorted => true;

        public override void Populate()
        {
        }

        #endregion
    }
}
