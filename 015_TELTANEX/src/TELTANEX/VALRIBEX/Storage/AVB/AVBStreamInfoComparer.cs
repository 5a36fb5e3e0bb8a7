/*
 * Orders AVB stream info objects by the numeric stream ID decoded from each StreamIDWithType
 * string, so sorting follows the ID value rather than text order.
 */
using Foundation;
using System.Collections.Generic;

namespace TELTANEX.VALRIBEX.Storage.AVB {
    public class AVBStreamInfoComparer : IComparer<IAVBStreamInfo> {
        #region IComparer<IAVBStreamInfo> Members

        public int Compare(IAVBStreamInfo x, IAVBStreamInfo y) {
            IAVBStreamInfo xStreamInfo = x as IAVBStreamInfo;
            IAVBStreamInfo yStreamInfo = y as IAVBStreamInfo;

            ulong xStreamID = EthernetAVUtilities.DecodeStreamIDFromString(x.StreamIDWithType);
            ulong yStreamID = EthernetAVUtilities.DecodeStreamIDFromString(y.StreamIDWithType);

            // The unsigned comparison returns a negative, zero or positive result as x's ID is
            // below, equal to or above y's.
            return xStreamID.CompareTo(yStreamID);
        }

        #endregion IComparer<IAVBStreamInfo> Members
    }
} // TELTANEX.VALRIBEX.Storage.AVB
