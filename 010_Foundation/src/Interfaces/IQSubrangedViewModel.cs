/*
 * Subranged view model contract that carries only a settable IsGainReduction flag.
 */
namespace Foundation.Interfaces
{
	public interface IQSubrangedViewModel
	{
      bool IsGainReduction { get; set; }
	}
}
