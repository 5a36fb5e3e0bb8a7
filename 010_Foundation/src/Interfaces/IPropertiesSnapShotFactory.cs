/*
 * Creates ISerializablePropertiesSnapShot objects and takes them back through ReleaseSnapShot.
 */
namespace Foundation.Interfaces
{
	public interface IPropertiesSnapShotFactory
	{
		ISerializablePropertiesSnapShot CreateSnapShot();
		void ReleaseSnapShot(ISerializablePropertiesSnapShot snapShot);
	}
}
