/*
 * Single-operation contract: RunReaddress, with a flag for using the selected control.
 */
namespace Foundation.Interfaces
{
	public interface IReaddress
	{
		void RunReaddress(bool useSelectedControl);
	}
}
