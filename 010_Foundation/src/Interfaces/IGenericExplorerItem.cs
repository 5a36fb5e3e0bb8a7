/*
 * A generic interface of two unconstrained type parameters that declares no members.
 */
namespace Foundation.Interfaces
{
    public interface IGenericExplorerItem<T1, T2>
    {
    }
}
