/*
 * Single-member enum; PMRoot is 0 and so also the default.
 */
namespace Foundation
{
	public enum PMRootMeterKind
	{
		PMRoot
	}
}
