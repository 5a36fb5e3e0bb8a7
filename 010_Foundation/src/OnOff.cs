/*
 * Off is 0 and On is 1, matching a boolean's integer form.
 */
namespace Foundation
{
	public enum OnOff
	{
        Off=0,
        On=1
	}
}
