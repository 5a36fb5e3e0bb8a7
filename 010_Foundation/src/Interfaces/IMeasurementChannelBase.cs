/*
 * Shared members of a measurement channel: selection state, channel info, group type, raw data
 * blocks, several data point lists and PointF curve data. It also declares methods to set the data
 * collection, update the blanked collection and open an info dialog.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Foundation.Interfaces
{
    public interface IMeasurementChannelBase
    {
        bool IsSelected { get; set; }
        bool IsHideGraph { get; }
        IMeasurementInfo ChannelInfo { get; set; }
        SAPI_GROUP_TYPE GroupType { get; }
        
        List<IDataBlockStructure> RawData { get; set; }
        List<IDataPoint> DataCollection { get; set; }
        /// <summary>
        /// BlankedDataCollection has a getter only, unlike the other data lists here.
        /// </summary>
        List<IDataPoint> BlankedDataCollection { get; }
        List<IDataPoint> CohDataCollection { get; set; }
        /// <summary>
        /// CurveData is a list of PointF arrays, while CohCurveData is a single PointF array.
        /// </summary>
        List<PointF[]> CurveData { get; set; }
        PointF[] CohCurveData { get; set; }
        RecentSelectionType RecentSelectionType { get; set; }

        void SetDataCollection();
        void UpdateBlankedDataCollection();
        bool OpenInfoDialog();
    }
}
