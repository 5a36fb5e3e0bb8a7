/*
 * Playback states numbered in order; Unknown is 0 and so the default.
 */
namespace Foundation
{
	public enum MediaState
	{
        Unknown,
        Playing,
        Paused,
        Stopped,
        Ended,
        Aborted
	}
}
