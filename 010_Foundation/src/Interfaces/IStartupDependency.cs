/*
 * A dependency that adds a single Start method.
 */
namespace Foundation.Interfaces
{
    public interface IStartupDependency : IDependency
    {
        void Start();
    }
}
