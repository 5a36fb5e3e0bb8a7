/*
 * Partition button view model that exposes only a settable checked state.
 */
namespace Foundation.Interfaces
{
	public interface IQPartitionButtonViewModel
	{
		bool IsChecked { get; set; }
	}
}
