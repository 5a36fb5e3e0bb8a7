/*
 * Empty marker interface; it only tags the types that implement it.
 */
namespace Foundation.Interfaces
{
    public interface ISerializablePropertiesSnapShot
    {
    }
}
