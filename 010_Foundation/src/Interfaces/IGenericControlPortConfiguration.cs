/*
 * No members are declared; implementers add nothing to satisfy it.
 */
namespace Foundation.Interfaces
{
    public interface IGenericControlPortConfiguration
    {
    }
}
