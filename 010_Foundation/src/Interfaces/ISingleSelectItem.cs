/*
 * Marker interface with no members; implementing it only tags a type.
 */
namespace Foundation.Interfaces
{
    public interface ISingleSelectItem
    {
    }
}
