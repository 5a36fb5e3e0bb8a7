/*
 * Marker interface with no members, used only as a type tag.
 */
namespace Foundation.Interfaces
{
    public interface IQModel
    {
    }
}
