/*
 * Declares one method that returns an untyped property object.
 */
namespace Foundation.Interfaces
{
	public interface ICustomPropertyObject
	{
		object GetPropertyObject();
	}
}
