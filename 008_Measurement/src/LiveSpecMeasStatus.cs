/*
 * Adds a null check over the LiveMeasStatus parse; its constructor runs after the base
 * constructors, so _numLines ends at 13 here.
 */
using Foundation;

namespace Measurement
{
    public class LiveSpecMeasStatus : LiveMeasStatus, ILiveSpecMeasStatus
    {
        public LiveSpecMeasStatus()
        {
            _numLines = 13;
        }

        //ParseData
        public override bool ParseData(string[] lines)
        {
            if (lines == null || !base.ParseData(lines))
            {
                return false;
            }

            return true;
        }
    }
}
