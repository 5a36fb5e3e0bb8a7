/*
 * Wirable processing object that reports, for each dock index, whether a broadcaster exists there.
 */
namespace Foundation.Interfaces
{
	public interface IReceivingObject :
		IProcessingObject,
		IWirableObject
	{
      bool HasBroadcaster(int dockIndex);
	}
}
