/*
 * Contains only PMRoot, the zero value and therefore the default.
 */
namespace Foundation
{
	public enum PMRootRunShowMetersModeFunction
	{
		PMRoot
	}
}
