/*
 * Declares no members; implementing it takes no code of a class.
 */
namespace Foundation.Interfaces
{
    public interface IExport
    {
    }
}
