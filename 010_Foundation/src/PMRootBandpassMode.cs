/*
 * Holds a single member, PMRoot, with value 0.
 */
namespace Foundation
{
	public enum PMRootBandpassMode
	{
		PMRoot
	}
}
