/*
 * Adds a delay value and a delay-track flag to the live status parse. The delay must parse and the
 * track-state line must exist, or ParseData returns false; Delay is assigned before the
 * track-state check, so a later failure still leaves it changed.
 */
using Foundation;
using System.Linq;

namespace Measurement
{
    public class LiveXferMeasStatus : LiveMeasStatus, ILiveXferMeasStatus
    {
        public LiveXferMeasStatus()
        {
            _numLines = 19;
        }
        //ParseData
        public float Delay { get; set; }
        public bool DelayTrackState { get; set; }
        public override bool ParseData(string[] lines)
        {
            if (!base.ParseData(lines))
            {
                return false;
            }

            float delayVal = 0;
            if (!SAPIHelper.TryParseDelayKey(lines, out delayVal))
            {
                return false;
            }
            Delay = delayVal;

            var trackLine = lines.FirstOrDefault(d => d.StartsWith(SAPIHelper.TrackStateKey));
            if(trackLine == null)
            {
                return false;
            }
            var trackState = trackLine.Substring(SAPIHelper.TrackStateKey.Length);
            trackState = SAPIHelper.ParseForEndChar(trackState);

            bool result = false;
            // bool.TryParse accepts "true" or "false" in any letter case; any other text keeps
            // DelayTrackState unchanged and the method still returns true.
            if (!string.IsNullOrWhiteSpace(trackState) && bool.TryParse(trackState, out result))
            {
                DelayTrackState = result;
            }
            return true;
        }
    }
}
