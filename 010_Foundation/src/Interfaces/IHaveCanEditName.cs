/*
 * Reports whether the implementer's name may currently be edited.
 */
using Foundation;

namespace Foundation.Interfaces
{
    public interface IHaveCanEditName
    {
        bool CanEditName { get; }
    }
}
