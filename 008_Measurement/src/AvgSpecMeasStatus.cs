/*
 * Delegates parsing to AvgMeasStatus and returns false for null lines; its constructor runs after
 * the base ones, leaving _numLines at 10.
 */
using Foundation;


namespace Measurement
{
    public class AvgSpecMeasStatus : AvgMeasStatus, IAvgSpecMeasStatus
    {
        public AvgSpecMeasStatus()
        {
            _numLines = 10;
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
