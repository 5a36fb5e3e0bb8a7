/*
 * A default-state dependency with one parameterless MutingChange call.
 */
namespace Foundation.Interfaces
{
    public interface IMuteMediator : IHaveDefaultState, IDependency
    {
        void MutingChange();
    }

}
