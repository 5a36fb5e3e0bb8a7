/*
 * Exposes a read-only integer sort priority on each implementing type.
 */
namespace Foundation.Interfaces
{
	public interface IHaveSortPriority
	{
		int SortPriority { get; }
	}
}
