/*
 * Declares one event, SessionChanged, that implementers raise through a SessionChangedEventHandler
 * delegate.
 */
namespace Foundation.Interfaces
{
    public interface IHaveSessionChangedEvent
    {
        event SessionChangedEventHandler SessionChanged;
    }
}
