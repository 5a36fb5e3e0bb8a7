/*
 * Marker interface with no members; a type implements it only to carry the tag.
 */
namespace Foundation.Interfaces
{
    public interface IHandleDrop
    {
    }
}
