/*
 * Lets a caller replace an object's venue element key through SetKey.
 */
namespace Foundation.Interfaces
{
    public interface IModifyKey
    {
        void SetKey(IVenueElementKey key);
    }
}
