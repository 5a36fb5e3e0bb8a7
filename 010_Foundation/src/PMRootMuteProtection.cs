/*
 * Declares PMRoot as its sole member, equal to zero.
 */
namespace Foundation
{
	public enum PMRootMuteProtection
	{
		PMRoot
	}
}
