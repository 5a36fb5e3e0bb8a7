/*
 * Adds publishing of mode-change messages to the per-mode subscribe and unsubscribe of
 * IModeEventAggregator.
 */
namespace Foundation.Interfaces
{
    public interface IModeChangedEventAggregator : IModeEventAggregator
    {
        void Publish(IModeChangedMessage message);
    }
}
