/*
 * Exposes the two values, an element key and a slot number, that locate a media item.
 */
namespace Foundation.Interfaces
{
    public interface IMediaConfigItemData
    {
        IVenueElementKey MEPOKey { get; }
        ushort MediaConfigItemSlotID { get; }

    }
}
