/*
 * Eleven gallery actions numbered 0 to 10 in declared order; NewDeviceDesigner is zero, the
 * default.
 */
namespace Foundation.Interfaces
{
    public enum GalleryAction
    {
        NewDeviceDesigner,
        Clear,
        Launch,
        Open,
        DoubleClick,
        Activate,
        Delete,
        Rename,
        CreateFrom,
        Export,
        LinkToPanel,
    }
}
