using System.Linq;
using Foundation.Interfaces;

namespace Utilities.Behaviors
{
    /// <summary>
    /// The item passes when the requested filter holds the item's own filter.
    /// </summary>
    public class SelfMatchesFilterBehavior : IFilterBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.FilterSelf; }
        }

        public bool IsFiltered(ExplorerFilter filter, ExplorerFilter myFilter, ITreeViewItem self)
        {
            return filter.HasFlag(myFilter);
        }
    }

    /// <summary>
    /// The item passes when one of its children passes; each child applies its own rule.
    /// </summary>
    public class AtLeastOneChildMatchesFilterBehavior : IFilterBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.FilterAtLeastOneChild; }
        }

        public bool IsFiltered(ExplorerFilter filter, ExplorerFilter myFilter, ITreeViewItem self)
        {
            return self.Children.Any(child => child.IsFiltered(filter));
        }
    }

    /// <summary>
    /// The item passes when it matches itself or when one of its children passes.
    /// </summary>
    public class SelfOrAnyChildMatchesFilterBehavior : IFilterBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.FilterSelfOrAnyChild; }
        }

        public bool IsFiltered(ExplorerFilter filter, ExplorerFilter myFilter, ITreeViewItem self)
        {
            return filter.HasFlag(myFilter) || self.Children.Any(child => child.IsFiltered(filter));
        }
    }
}
