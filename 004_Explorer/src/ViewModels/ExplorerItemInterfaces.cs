using Foundation.Interfaces;

namespace Explorer.ViewModels
{
    public interface IRootExplorerItemModel
    {
        long ItemCount { get; set; }
    }

    /// <summary>The top item of one of the explorer's trees.</summary>
    public interface IRootExplorerItem : ITreeViewItem
    {
    }

    public interface IVenueRootExplorerItem : IRootExplorerItem
    {
    }

    public interface ILinksRootExplorerItem : IRootExplorerItem
    {
    }

    /// <summary>The top of the presets tree, the parent of the preset groups.</summary>
    public interface IPresetsRootExplorerItem : IRootExplorerItem, IVenueExplorerItem
    {
    }

    /// <summary>A discovered device in the tree; its Model is the discovered device model.</summary>
    public interface IDiscoveredDeviceExplorerItem : ITreeViewItem
    {
    }
}
