/*
 * Generic read-only key of any type T for the implementer.
 */
using Utilities;

namespace Foundation.Interfaces
{
    public interface IHaveKey<T>
    {
        T Key {get;}
    }
}
