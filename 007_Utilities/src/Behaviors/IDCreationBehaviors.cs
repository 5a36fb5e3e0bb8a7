using System;
using Foundation.Interfaces;

namespace Utilities.Behaviors
{
    /// <summary>
    /// A fresh Guid for every item.
    /// </summary>
    public class NewGuidAsIDBehavior : IUniqueIdCreationBehavior<Guid>, IBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.IDCreationNewGuid; }
        }

        public Guid CreateUniqueId(ITreeViewItem item)
        {
            return Guid.NewGuid();
        }
    }

    /// <summary>
    /// The network address of the item's device or object.
    /// </summary>
    public class IQNetAddressAsIDBehavior : IUniqueIdCreationBehavior<IQNetAddress>, IBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.IDCreationIQNetDeviceAddress; }
        }

        public IQNetAddress CreateUniqueId(ITreeViewItem item)
        {
            var node = item.Model as INode;
            return node != null ? node.IQAddress : ((Foundation.ISVObject)item.Model).IQAddress;
        }
    }

    /// <summary>
    /// The object address and SV ID of the item's state variable.
    /// </summary>
    public class SVAddressAsIDBehavior : IUniqueIdCreationBehavior<StateVariableAddress>, IBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.IDCreationSVAddress; }
        }

        public StateVariableAddress CreateUniqueId(ITreeViewItem item)
        {
            return ((IDeviceStateVariable)item.Model).Address;
        }
    }

    /// <summary>
    /// The venue key of the item's model.
    /// </summary>
    public class KeyAsIDBehavior : IUniqueIdCreationBehavior<IVenueElementKey>, IBehavior
    {
        public BehaviorType BehaviorType
        {
            get { return BehaviorType.IDCreationKey; }
        }

        public IVenueElementKey CreateUniqueId(ITreeViewItem item)
        {
            return ((IHaveKey<IVenueElementKey>)item.Model).Key;
        }
    }
}
