/*
 * Adds smoothing, resolution, invalid-bin, timestamp and force-instant properties beside the
 * inherited parsed fields, but ParseData only runs the base chain, so these properties hold
 * whatever callers assign; _numLines ends at 14.
 */
using Foundation;

namespace Measurement
{
    public class AvgXferMeasData : AvgXferMeasStatus, IAvgXferMeasData, IGetXferMeasData
    {
        public AvgXferMeasData()
        {
            _numLines = 14;
        }

        //ParseData
        public SAPI_SMOOTH MagSmooth { get; set; }
        public SAPI_SMOOTH PhaseSmooth { get; set; }
        public SAPI_Resolution Resolution { get; set; }
        public float InvalidBin { get; set; }
        public long TimeStamp { get; set; }
        public int ForceInstant { get; set; }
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
