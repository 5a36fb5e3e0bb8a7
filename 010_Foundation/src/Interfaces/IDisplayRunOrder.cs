/*
 * A type with no members; implementing it adds no methods or properties.
 */
namespace Foundation.Interfaces
{
    public interface IDisplayRunOrder
    {
    }
}
