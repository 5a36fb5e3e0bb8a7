/*
 * A one-member enum whose single value PMRoot is 0.
 */
namespace Foundation
{
	public enum PMRootPrefMsrmt
	{
		PMRoot
	}
}
