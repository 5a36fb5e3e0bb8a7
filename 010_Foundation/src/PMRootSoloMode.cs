/*
 * Only member PMRoot, which takes the implicit value 0.
 */
namespace Foundation
{
	public enum PMRootSoloMode
	{
		PMRoot
	}
}
