/*
 * Has an empty body, so it requires nothing of implementing types.
 */
namespace Foundation.Interfaces
{
    public interface IExampleScreenViewModel
    {
    }
}
