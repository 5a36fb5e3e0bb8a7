/*
 * Its body is empty, so implementers provide nothing to satisfy it.
 */
namespace Foundation.Interfaces
{
    public interface IDoRoomCombineHighlight
    {
    }
}
