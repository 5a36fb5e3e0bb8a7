/*
 * Exposes one parameterless Transit method as the whole contract.
 */
namespace Foundation.Interfaces
{
    public interface IModeTransition
    {
        void Transit();

    }
}
