/*
 * Receives AppriseOfFSVNameChange calls, which carry no arguments.
 */
namespace Foundation.Interfaces
{
    public interface IObserveCrownFunctionSVStore
    {
        void AppriseOfFSVNameChange();
    }
}
