/*
 * PMRoot is this enum's single value, implicitly 0.
 */
namespace Foundation
{
	public enum PMRootShowSoloMode
	{
		PMRoot
	}
}
