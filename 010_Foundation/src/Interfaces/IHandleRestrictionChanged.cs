/*
 * Generic handler for messages implementing IRestrictionChangedMessage, one Handle call per
 * message.
 */
using Foundation;

namespace Foundation.Interfaces
{
    public interface IHandleRestrictionChanged<T> where T : IRestrictionChangedMessage
    {
        void Handle(T message);
    }
}
