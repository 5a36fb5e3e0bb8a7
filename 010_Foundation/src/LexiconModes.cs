/*
 * Two modes, Wiring (0) and AutoEQ (1); Wiring is the default.
 */
namespace Foundation
{
	public enum LexiconModes
	{
		Wiring,
		AutoEQ
	}
}
