using Foundation.Interfaces;

namespace Foundation
{
    /// <summary>
    /// An item was added to the explorer.
    /// </summary>
    public class ExplorerItemAddedMessage
    {
        public IVenueExplorerItem Item { get; set; }
    }

    /// <summary>
    /// A device found on the network got its explorer item.
    /// </summary>
    public class ExplorerItemDiscoveredMessage
    {
        public IVenueExplorerItem Item { get; set; }
    }

    public class ExplorerItemNameChangedMessage
    {
        public IVenueElementKey Key { get; set; }
        public string NewName { get; set; }
    }

    /// <summary>
    /// A device found on the network reported a new name.
    /// </summary>
    public class ExplorerDiscoveredItemNameChangedMessage : ExplorerItemNameChangedMessage
    {
    }

    public class ExplorerItemDeviceStateChangedMessage
    {
        public IVenueElementKey Key { get; set; }
        public enDeviceState DeviceState { get; set; }
    }

    /// <summary>
    /// A device found on the network sent one of its own (custom) attributes.
    /// </summary>
    public class ExplorerCustomAttributesReceivedMessage
    {
        public IVenueElementKey Key { get; set; }
        public ushort ClassID { get; set; }
        public ushort AttributeID { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// A device that went offline is about to leave the explorer.
    /// </summary>
    public class ExplorerDiscoveredItemRemovingMessage
    {
        public IVenueElementKey Key { get; set; }
    }

    public class ExplorerDiscoveredItemRemovedMessage
    {
        public IVenueElementKey Key { get; set; }
    }

    /// <summary>
    /// A preset column is about to be removed from the preset group of the given name.
    /// </summary>
    public class ExplorerPresetColumnRemovingMessage
    {
        public string ParentName { get; set; }
        public IRalrarexPresetKey RALRAREXKey { get; set; }
    }

    public class ExplorerPresetColumnRemovedMessage
    {
    }

    public class ExplorerPresetGroupRemovedMessage
    {
    }
}
