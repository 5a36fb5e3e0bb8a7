/*
 * Delegate signatures for HiQnet link change notifications, each receiving the message object that
 * describes that change.
 */
namespace Foundation.Interfaces
{
    public delegate void HiQnetLinkHiQnetThingsChanged(HiQnetLinkAttachedHiQnetThingsChangedMessage message);

    public delegate void HiQnetLinkVirtualDeviceChanged(HiQnetLinkVirtualDeviceChangedMessage message);

    public delegate void HiQnetLinkChanged(HiQnetLinkChangedMessage message);

    public delegate void HiQnetLinkFolderChanged(HiQnetLinkFolderChangedMessage message);
}
