/*
 * Just one member, PMRoot, numbered 0 by position.
 */
namespace Foundation
{
	public enum PMRootShowACType
	{
		PMRoot
	}
}
