using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// What to do when a venue and a device are brought in line: send settings, receive them,
    /// include presets, or always ask.
    /// </summary>
    [Serializable]
    public class SyncChoices : ISyncChoices
    {
        public bool SendSettings { get; set; }
        public bool ReceiveSettings { get; set; }
        public bool IncludePresets { get; set; }
        public bool AlwaysAsk { get; set; }

        public void Copy(ISyncChoices syncChoices)
        {
            SendSettings = syncChoices.SendSettings;
            ReceiveSettings = syncChoices.ReceiveSettings;
            IncludePresets = syncChoices.IncludePresets;
            AlwaysAsk = syncChoices.AlwaysAsk;
        }
    }
}
