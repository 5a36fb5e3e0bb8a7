/*
 * Declares no members; only the interface type itself is gained by implementing it.
 */
namespace Foundation.Interfaces
{
    public interface IDoubleClickAction
    {
    }
}
