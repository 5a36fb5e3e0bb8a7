/*
 * An interface with no members for implementers to supply.
 */
namespace Foundation.Interfaces
{
    public interface IExplorerItemLookup
    {
    }
}
