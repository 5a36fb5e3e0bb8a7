/*
 * Pairs a Delete command with a CanDelete flag saying whether it is allowed.
 */
namespace Foundation.Interfaces
{
    public interface IDelete
    {
        void Delete();
        bool CanDelete { get; }
    }
}
