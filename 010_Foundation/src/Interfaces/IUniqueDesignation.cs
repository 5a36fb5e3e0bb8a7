/*
 * Tags types that have a unique identity; the generic form also exposes it as ID.
 */
namespace Foundation.Interfaces
{
    public interface IUniqueDesignation
    {
    }

    public interface IUniqueDesignation<T>
    {
        T ID { get; }
    }
}
