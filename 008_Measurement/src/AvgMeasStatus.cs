/*
 * Adds nothing to the base parse; the constructor raises the expected line count from 4 to 7 for
 * averaged statuses.
 */
using Foundation;


namespace Measurement
{
    public abstract class AvgMeasStatus : MeasurementStatus, IAvgMeasStatus
    {
        public AvgMeasStatus()
        {
            _numLines = 7;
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
