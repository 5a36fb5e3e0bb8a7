/*
 * Declares one method that returns an object from the implementer's undo store, typed only as
 * object.
 */
namespace Foundation.Interfaces
{
    public interface IHaveUndoStore
    {
        object GetFromUndoStore();
    }
}
