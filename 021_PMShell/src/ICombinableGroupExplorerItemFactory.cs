/*
 * Declares an interface with no members, so implementing it adds no obligations.
 */
namespace PMShell
{
    public interface ICombinableGroupExplorerItemFactory
    {
    }
}
