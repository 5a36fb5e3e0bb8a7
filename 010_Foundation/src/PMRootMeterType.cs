/*
 * PMRoot, equal to 0, is the only declared member.
 */
namespace Foundation
{
	public enum PMRootMeterType
	{
		PMRoot
	}
}
