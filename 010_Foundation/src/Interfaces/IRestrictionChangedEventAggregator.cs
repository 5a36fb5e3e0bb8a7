/*
 * Mode event aggregator that also publishes IRestrictionChangedMessage instances.
 */
namespace Foundation.Interfaces
{
	public interface IRestrictionChangedEventAggregator : IModeEventAggregator
	{
		void Publish(IRestrictionChangedMessage message);
	}
}
