/*
 * No members are declared here, so implementing it needs no code.
 */
namespace Foundation.Interfaces
{
    public interface ICobranetOutBundle
    {
    }
}
