/*
 * Link controller variant that adds a read-only AllowsOff flag.
 */
namespace Foundation.Interfaces
{
	public interface IRadioLinkController : ILinkController
	{
		bool AllowsOff { get; }
	}
}
