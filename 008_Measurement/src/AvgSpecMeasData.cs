/*
 * Delegates parsing to the inherited chain and fails on null lines; its constructor runs last, so
 * 12 overrides the 4, 7 and 10 set by base constructors.
 */
using Foundation;


namespace Measurement
{
    public class AvgSpecMeasData : AvgSpecMeasStatus, IAvgSpecMeasData
    {
        public AvgSpecMeasData()
        {
            _numLines = 12;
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
