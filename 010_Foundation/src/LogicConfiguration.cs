/*
 * Distinguishes the main logic surface (0) from a sub-configuration (1).
 */
namespace Foundation
{
	public enum LogicConfiguration
	{
		MainSurface,
		SubConfiguration
	}
}
