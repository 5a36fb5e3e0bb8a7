/*
 * Generic handler for mode-changed messages, constrained to IModeChangedMessage types.
 */
using Foundation;

namespace Foundation.Interfaces
{
    public interface IHandleModeChanged<T> where T: IModeChangedMessage
    {
        void Handle(T message);
    }
}
