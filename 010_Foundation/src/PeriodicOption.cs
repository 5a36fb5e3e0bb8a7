/*
 * Repeat periods in order: Hourly 0, Daily 1, Weekly 2.
 */
namespace Foundation
{
	public enum PeriodicOption
	{
        Hourly,
        Daily,
        Weekly
	}
}
