/*
 * Marker that extends IDependency and adds no members of its own.
 */
namespace Foundation.Interfaces
{
    public interface IValidModeEnforcer : IDependency
    {
    }
}
