/*
 * Two panel kinds: CONTROL is 0 and MONITOR is 1.
 */
namespace Foundation
{
	public enum PanelGenus
	{
		CONTROL,
		MONITOR
	}
}
