/*
 * Parses only the common fields through AvgMeasStatus; constructing it sets _numLines to 8,
 * overriding the 7 set by AvgMeasStatus.
 */
using Foundation;

namespace Measurement
{
    public class AvgXferMeasStatus : AvgMeasStatus, IAvgXferMeasStatus
    {
        public AvgXferMeasStatus()
        {
            _numLines = 8;
        }

        //ParseData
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
