/*
 * Marker interface with no members; implementing it only tags the type.
 */
namespace Foundation.Interfaces
{
    public interface ITree
    {
    }
}
