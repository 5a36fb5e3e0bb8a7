/*
 * Tells whether a class ID equals the TranscendDualWideband node class.
 */
namespace Foundation
{
	public class LexiconNodeIDHelpers
	{
		public static bool IsTranscendDevice(ushort classID)
		{
			return (classID == (ushort)LexiconNodeClassID.TranscendDualWideband);
		}
	}
}
