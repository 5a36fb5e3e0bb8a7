/*
 * Holds one measurement channel's data for display. Raw data blocks are split by type into X
 * values, level values and coherence, and then paired index by index into a coherence list and a
 * level list. A point is flagged as blanked where its coherence is below the threshold in the
 * shared settings model. The state machine's current mode decides which level block type is used.
 * Assigning DataCollection rebuilds BlankedDataCollection, and channel info is edited through a
 * dialog that the window governor shows.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Foundation;
using Foundation.Interfaces;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using Utilities;
using Color = System.Windows.Media.Color;

namespace Measurement
{
    public class MeasurementChannelBaseViewModel : IMeasurementChannelBase
    {
        const int DEFAULT_GRAPH_CURVE_THICKNESS = 1;

        #region Protected members

        private List<IDataPoint> _dataCollection;
        private readonly IChannelTraceInfoViewModel _channelInfoViewModel;
        protected IMeasurementInfo _channelInfo;
        protected bool _isHideGraph;
        protected List<IDataBlockStructure> _rawData;
        protected PointF[] _cohCurveData;
        protected List<PointF[]> _curveData;
        protected readonly IStateMachine _stateMachine;
        // ReSharper disable once InconsistentNaming
        protected readonly IWindowGovernor _windowGovernor;
        protected readonly IMeasurementMessageManager _msrmtManager;
        protected readonly IMeasurementSettingModel _msrmtSettingsModel;
        protected readonly EQTuningPanelViewModel _eqTuningPanelVM;

        #endregion

        /// <summary>
        /// Only the message manager, settings model and state machine go through the guard; the
        /// other three dependencies are stored as passed. The 'as' cast leaves _eqTuningPanelVM
        /// null when the panel passed is not an EQTuningPanelViewModel.
        /// </summary>
        public MeasurementChannelBaseViewModel(IMeasurementMessageManager msrmtManager, IMeasurementSettingModel msrmtSettingsModel, IStateMachine stateMachine, IWindowGovernor windowGovernor, IEQTuningPanelViewModel eqTuningPanelVM, IChannelTraceInfoViewModel channelInfoViewModel)
        {
            GuardClause.Confirm("MeasurementChannelBaseViewModel c'tor", msrmtManager, msrmtSettingsModel, stateMachine);
            _msrmtManager = msrmtManager;
            _msrmtSettingsModel = msrmtSettingsModel;
            _stateMachine = stateMachine;
            _eqTuningPanelVM = eqTuningPanelVM as EQTuningPanelViewModel;
            _channelInfoViewModel = channelInfoViewModel;
            _windowGovernor = windowGovernor;

            _curveData = new List<PointF[]>();
            // Starts as a one-element array, which the first CohCurveData assignment of a
            // different length replaces outright.
            _cohCurveData = new PointF[1];

            // Created here so Initialize and OpenInfoDialog find channel info unless it is later
            // set to null.
            ChannelInfo = new MeasurementInfo();
        }

        #region IMeasurementChannelBase Members

        public virtual bool IsSelected { get; set; }
        public virtual SAPI_GROUP_TYPE GroupType { get; set;}
        public virtual List<IDataBlockStructure> RawData { get; set; }
        public List<IDataPoint> CohDataCollection { get; set; }

        public List<IDataPoint> DataCollection
        {
            get { return _dataCollection; }

            // Every assignment, even of the same list, recomputes BlankedDataCollection; a null
            // value leaves the previous blanked list in place.
            set
            {
                _dataCollection = value;
                UpdateBlankedDataCollection();
            }
        }

        public List<IDataPoint> BlankedDataCollection { get; set; }

        public List<PointF[]> CurveData
        {
            get { return _curveData; }

            set
            {
                var curveData = value;
                // A null value is ignored, so the previous list is kept.
                if (curveData != null)
                    _curveData = curveData;
            }
        }
        
        public PointF[] CohCurveData
        {
            get { return _cohCurveData; }
            
            set
            {
                var cohCurveData = value;
                // Null is ignored. When the lengths match, the existing array is updated in place,
                // so holders of it see the new values: with old [(1,0.5),(2,0.6)] and new
                // [(1,0.9),(3,0.4)], point 0 takes only Y 0.9 and point 1 becomes (3,0.4). With a
                // different length, the passed array itself is kept.
                if (cohCurveData != null)
                {
                    if (_cohCurveData.Count() == cohCurveData.Count())
                    {
                        for (int i = 0; i < _cohCurveData.Count(); i ++)
                        {
                            if (_cohCurveData[i].X == cohCurveData[i].X)
                                _cohCurveData[i].Y = cohCurveData[i].Y;
                            else
                                _cohCurveData[i] = cohCurveData[i];
                        }
                    }
                    else
                        _cohCurveData = cohCurveData;
                }
            }
        }

        public IMeasurementInfo ChannelInfo
        {
            get { return _channelInfo; }
            set { _channelInfo = value; }
        }

        public virtual bool IsHideGraph { get; set; }

        public RecentSelectionType RecentSelectionType { get; set; }

        public ICommand MouseDoubleClickCommand { get; set; }

        /// <summary>
        /// Initialize properties
        /// </summary>
        /// <param name="color"></param>
        protected virtual void Initialize(Color color)
        {
            // Without channel info there is nothing to reset; otherwise the color is applied, and
            // offset, inversion and line thickness go back to their defaults.
            if (null == ChannelInfo)
            {
                return;
            }
            ChannelInfo.Color = color;
            ChannelInfo.Offset = 0.0f;
            ChannelInfo.IsInverted = false;
            ChannelInfo.GraphLineThickness = DEFAULT_GRAPH_CURVE_THICKNESS;
        }

        #endregion

        public void SetDataCollection()
        {
            if (RawData == null)
                return;

            // local variables
            var xData = new List<float>();
            var valueData = new List<float>();
            var cohData = new List<float>();

            var dataCollection = new List<IDataPoint>();
            // This is cleared before the length check below, so when the block lengths disagree
            // CohDataCollection ends up empty while DataCollection keeps its old points; it must
            // already be a list here.
            CohDataCollection.Clear();

            // get Data
            foreach (var block in RawData)
            {
                // get x values
                if (block.DataType == SAPI_DATA_TYPE.XValue)
                {
                    xData.AddRange(block.Data);
                }

                // get realtime ilog
                if (_stateMachine.IsInMode(PMMeasurementShow.RealTimeIlogarithmicSWR)
                    && block.DataType == SAPI_DATA_TYPE.RealTimeIlogarithmic)
                {
                    // Logarithmic real-time values count only in RealTimeIlogarithmicSWR mode and
                    // linear ones only in RTA mode; blocks of one type are concatenated in RawData
                    // order.
                    valueData.AddRange(block.Data);
                }

                // get realtime lin
                if (_stateMachine.IsInMode(PMMeasurementShow.RTA)
                    && block.DataType == SAPI_DATA_TYPE.RealTimeLinear)
                {
                    valueData.AddRange(block.Data);
                }

                // get coherence
                if (block.DataType == SAPI_DATA_TYPE.Coherence)
                {
                    cohData.AddRange(block.Data);
                }
            }

            // Points are built only when the X, value and coherence lists are equal in length and
            // non-empty, so a mode with no matching value block leaves DataCollection untouched.
            if ((xData.Count == valueData.Count) && (valueData.Count == cohData.Count)
                && xData.Count > 0)
            {
                // Add data points to data collection
                for (int i = 0; i < xData.Count; i++)
                {
                    // Coherence blanking based on Coherence data points
                    // Buil Coh Data
                    var cohDataPoint = new DataPoint();
                    cohDataPoint.X = xData[i];
                    cohDataPoint.Y = cohData[i];

                    // CoherenceBlanking is a percentage: with 70 the threshold is 0.7, so
                    // coherence 0.65 is blanked but exactly 0.7 is not.
                    if (_msrmtSettingsModel.IsCohBlankingEnabled
                        && cohDataPoint.Y < _msrmtSettingsModel.CoherenceBlanking / 100f)
                    {
                        cohDataPoint.IsBlanked = true;
                    }
                    CohDataCollection.Add(cohDataPoint);

                    var point = new DataPoint();
                    point.X = xData[i];
                    point.Y = valueData[i];
                    // CohDataCollection[i] is the point added just above, since the list was
                    // cleared first and gains one point per index, so a level point is blanked
                    // exactly when its coherence point is.
                    if (_msrmtSettingsModel.IsCohBlankingEnabled
                        && CohDataCollection[i].IsBlanked)
                    {
                        point.IsBlanked = true;
                    }
                    dataCollection.Add(point);
                }
                DataCollection = dataCollection;
            }
        }

        /// <summary>
        /// Updates blanked data collection
        /// </summary>
        public void UpdateBlankedDataCollection()
        {
            if (this.DataCollection == null)
                return;

            // A blanked point at index 0 is copied, as is every unblanked point. A later blanked
            // point becomes a new default DataPoint when the original predecessor's Y is nonzero
            // and is dropped when that Y is zero. Example: Y [5,3,0,4,2] with blanked [F,T,T,T,F]
            // gives p0, a default point, another default point, nothing for index 3, then p4.
            var blankedData = new List<IDataPoint>();
            for (var i = 0; i < this.DataCollection.Count; i++)
            {
                if (i == 0 && this.DataCollection[i].IsBlanked)
                {
                    blankedData.Add(this.DataCollection[i]);
                }
                else if (this.DataCollection[i].IsBlanked && this.DataCollection[i - 1].Y != 0)
                {
                    blankedData.Add(new DataPoint());
                }
                else if (this.DataCollection[i].IsBlanked && this.DataCollection[i - 1].Y == 0)
                {
                    continue;
                }
                else if (!this.DataCollection[i].IsBlanked)
                {
                    blankedData.Add(this.DataCollection[i]);
                }
            }

            this.BlankedDataCollection = blankedData;
        }


        /// <summary>
        /// Returns true only for a confirmed dialog; missing channel info or a null dialog result
        /// gives false.
        /// </summary>
        public virtual bool OpenInfoDialog()
        {
            if (null == ChannelInfo)
            {
                return false;
            }

            // The dialog is told whether SWR or RTA delay mode is active and whether the info is a
            // MeasChannelInfo.
            _channelInfoViewModel.Initialize(ChannelInfo, _stateMachine.IsInMode(PMMeasurementShow.RealTimeIlogarithmicSWR),
                _stateMachine.IsInMode(PMMeasurementShow.RTADelay), ChannelInfo is MeasChannelInfo);

            bool? result = _windowGovernor.ShowDialog(_channelInfoViewModel);

            return result.HasValue && result.Value;
        }
    }
}
