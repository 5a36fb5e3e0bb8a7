using Foundation.Interfaces;

namespace Utilities.Behaviors
{
    /// <summary>
    /// Shows and renames the item's model by its own name.
    /// </summary>
    public class DisplayModelNameBehavior : IExplorerDisplayNameBehavior, IBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.DisplayModelName; }
        }

        public string GetDisplayName(ITreeViewItem item)
        {
            return ((INameable)item.Model).Name;
        }

        public void SetDisplayName(ITreeViewItem item, string name)
        {
            ((INameable)item.Model).Name = name;
        }
    }

    /// <summary>
    /// Shows a device as "address : name"; a rename changes the name only.
    /// </summary>
    public class DisplayNodeAddressBehavior : IExplorerDisplayNameBehavior, IBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.DisplayNodeAddress; }
        }

        public string GetDisplayName(ITreeViewItem item)
        {
            var node = (INode)item.Model;
            return HexOrDecimalAddressConverter.ConvertNodeAddress(node.Address, false) + " : " + node.Name;
        }

        public void SetDisplayName(ITreeViewItem item, string name)
        {
            ((INode)item.Model).Name = name;
        }
    }
}
