/*
 * Holds one bandpass mute state and maps it to a display color: green for unmuted, red for muted,
 * orange for anything else. The instance ToColor and the static ToColor(state) apply the same
 * mapping, so callers without an instance get identical colors.
 */
using System.Windows.Media;

namespace PMComponents
{
    /// <summary>
    ///     Class for storing Bandpass mute state and returning the color.
    /// </summary>
    public class MuteState
    {
        public static readonly Color UnmutedColor = Colors.Green;
        public static readonly Color MutedColor = Colors.Red;
        public static readonly Color MixedColor = Colors.Orange;

        public MuteState(MuteStates muteState)
        {
            State = muteState;
        }

        public MuteStates State
        {
            get;
            set;
        }

        public Color ToColor()
        {
            // Every value other than Unmuted or Muted, including the mixed case, falls to the
            // default and yields MixedColor.
            switch (State)
            {
                case MuteStates.Unmuted:
                    return UnmutedColor;
                case MuteStates.Muted:
                    return MutedColor;
                default:
                    return MixedColor;
            }
        }

        public static Color ToColor(MuteStates state)
        {
            switch (state)
            {
                case MuteStates.Unmuted:
                    return UnmutedColor;
                case MuteStates.Muted:
                    return MutedColor;
                default:
                    return MixedColor;
            }
        }
    }
}
