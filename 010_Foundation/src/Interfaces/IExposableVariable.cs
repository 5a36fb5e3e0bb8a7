/*
 * An empty interface; an implementer gains only this type by it.
 */
namespace Foundation.Interfaces
{
    public interface IExposableVariable
    {
    }
}
