/*
 * Generic one-call initialization taking a context of type T; one class can implement it for
 * several T.
 */
namespace Foundation.Interfaces
{
    public interface INeedContext<T>
    {
        void Initialize(T context);
    }
}
