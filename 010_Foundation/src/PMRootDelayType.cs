/*
 * One value, PMRoot (0), also reachable through three alias names.
 */
namespace Foundation
{
	public enum PMRootDelayType
	{
		PMRoot,
		NetUpload = PMRoot,
		AllOff = PMRoot,
		NoDelayType = PMRoot,
	}
}
