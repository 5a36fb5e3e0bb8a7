/*
 * Base of the status hierarchy: reads group name, channel name and measurement type from response
 * lines, in that order, through SAPIHelper. A failed step returns false at once, leaving the
 * fields from earlier steps assigned.
 */
using Foundation;

namespace Measurement
{
    public abstract class MeasurementStatus : IMeasData
    {
        /// <summary>
        /// Expected line count; each derived constructor runs after this one and overwrites the 4.
        /// </summary>
        protected int _numLines;
        public MeasurementStatus()
        {
            _numLines = 4;
        }

        //ParseData
        public string GroupName { get; set; }
        public string ChannelName { get; set; }
        public SAPI_MEAS_TYPE MeasType { get; set; }

        public virtual bool ParseData(string[] lines)
        {
            if (lines == null)
            {
                return false;
            }

            string groupName = string.Empty;
            if (!SAPIHelper.TryParseGroupNameKey(lines, out groupName))
            {
                return false;
            }
            GroupName = groupName;

            string chNameKey = string.Empty;
            // The channel name is taken from the result of TryParseMeasKey.
            if (!SAPIHelper.TryParseMeasKey(lines, out chNameKey))
            {
                return false;
            }
            ChannelName = chNameKey;

            SAPI_MEAS_TYPE mType;
            if (!SAPIHelper.TryParseMeasType(lines, out mType))
            {
                return false;
            }
            MeasType = mType;
            return true;
        }
    }
}
