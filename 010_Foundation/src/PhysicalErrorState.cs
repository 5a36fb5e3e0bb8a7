/*
 * Normal is 1, Warning 2, Fault 3; zero has no name.
 */
namespace Foundation
{
	public enum PhysicalErrorState
	{
        Normal = 0x01,
        Warning = 0x02,
        Fault = 0x03
	}
}
