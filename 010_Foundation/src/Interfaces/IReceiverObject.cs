/*
 * Marker interface with no members; a type implements it as a tag.
 */
namespace Foundation.Interfaces
{
    public interface IReceiverObject
    {
    }
}
