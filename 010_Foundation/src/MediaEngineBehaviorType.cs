/*
 * Four engine behaviours numbered 0 to 3: First, Last, Stack, Playlist.
 */
namespace Foundation
{
	public enum MediaEngineBehaviorType
	{
        First,
        Last,
        Stack,
        Playlist
	}
}
