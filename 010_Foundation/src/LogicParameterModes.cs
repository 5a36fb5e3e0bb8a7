/*
 * Normal (0) or Inverted (1); Normal is the default value.
 */
namespace Foundation
{
	public enum LogicParameterModes
	{
		Normal,
		Inverted
	}
}
