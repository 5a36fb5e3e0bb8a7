/*
 * The first member is 0 and None is 2, so default is not None.
 */
namespace Foundation
{
	public enum MeasurementPlatform
	{
		Smaart,
		SysTune,
		None,
	}
}
