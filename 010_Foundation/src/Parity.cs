/*
 * Parity options: None (0, the default), Odd (1) and Even (2).
 */
namespace Foundation
{
	public enum Parity
	{
        None,
        Odd,
        Even
	}
}
