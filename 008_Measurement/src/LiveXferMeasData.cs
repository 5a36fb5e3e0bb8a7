/*
 * Parses exactly as LiveXferMeasStatus; the only difference is its constructor, which sets
 * _numLines to 23 after the base's 19.
 */
using Foundation;

namespace Measurement
{
    public class LiveXferMeasData : LiveXferMeasStatus, ILiveXferMeasData
    {
        public LiveXferMeasData()
        {
            _numLines = 23;
        }

        public override bool ParseData(string[] lines)
        {
            if (!base.ParseData(lines))
            {
                return false;
            }

            return true;
        }
    }
}
