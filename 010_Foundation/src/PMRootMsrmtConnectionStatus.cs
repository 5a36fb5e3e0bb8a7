/*
 * Only PMRoot exists, so every named value is 0.
 */
namespace Foundation
{
	public enum PMRootMsrmtConnectionStatus
	{
		PMRoot
	}
}
