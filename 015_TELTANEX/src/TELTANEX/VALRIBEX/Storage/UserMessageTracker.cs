using System.Collections.Generic;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Remembers which messages the user was already shown for which device, so that each is shown
    /// once.
    /// </summary>
    public class UserMessageTracker
    {
        public enum UMT_Messages
        {
            MESSAGE_FLASH,
            MESSAGE_REBOOT,
        }

        private readonly HashSet<KeyValuePair<ushort, UMT_Messages>> _shown = new HashSet<KeyValuePair<ushort, UMT_Messages>>();

        public bool WasMessageShown(ushort nodeAddress, UMT_Messages message)
        {
            return _shown.Contains(new KeyValuePair<ushort, UMT_Messages>(nodeAddress, message));
        }

        public void SetShownMessageState(ushort nodeAddress, UMT_Messages message, bool shown)
        {
            var entry = new KeyValuePair<ushort, UMT_Messages>(nodeAddress, message);
            if (shown)
                _shown.Add(entry);
            else
                _shown.Remove(entry);
        }
    }
}
