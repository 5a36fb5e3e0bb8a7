/*
 * Registers property category names with an integer order and looks that order up by name.
 */
namespace Foundation.Interfaces
{
	public interface IPropertyCategoryRegistry
	{
		void RegisterCategory(string name, int order);
		int GetOrder(string name);
	}
}
