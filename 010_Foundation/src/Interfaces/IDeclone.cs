/*
 * Declares one method that takes a cloned object as an untyped argument.
 */
namespace Foundation.Interfaces
{
    public interface IDeclone
    {
        void Declone(object clonedObject);
    }
}
