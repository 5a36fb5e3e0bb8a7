/*
 * Parses through LiveSpecMeasStatus after rejecting null lines; as the most derived constructor,
 * it leaves _numLines at 15 after the 4, 7 and 13.
 */
using Foundation;

namespace Measurement
{
    public class LiveSpecMeasData : LiveSpecMeasStatus, ILiveSpecMeasData
    {
        public LiveSpecMeasData()
        {
            _numLines = 15;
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
