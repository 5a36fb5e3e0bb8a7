/*
 * None is 1 and Error is 2, so zero has no name.
 */
namespace Foundation
{
	public enum LogicalErrorState
	{
        None = 0x01,
        Error = 0x02
	}
}
