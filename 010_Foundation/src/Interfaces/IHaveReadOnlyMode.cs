/*
 * Reports whether the implementer is currently in read-only mode.
 */
using Foundation;

namespace Foundation.Interfaces
{
    public interface IHaveReadOnlyMode 
    {
        bool IsReadOnly { get; }
    }
}
