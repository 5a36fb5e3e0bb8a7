/*
 * Requests the data of one measurement and parses the reply into a measurement-data object.
 * GetParams sends the group type and measurement name, then either the two smoothing settings or
 * the band, all enums as integers. ParseParameters picks a concrete IMeasData class from the
 * measurement type found in the reply and lets it parse every line; the result is exposed through
 * MeaDataOutput. OutputBlocks and IsAvgOutput are plain settable properties that nothing in this
 * class fills.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
    public class SAPICmdMeasGetData : SAPIMsg, ISAPICmdMeasGetData
    {
        #region Data
        private SAPI_GROUP_TYPE _groupTypeInput;
        private string _measNameInput;
        private SAPI_DATA_TYPE _dataTypeInput;
        private IMeasData _meaDataOutput;
        private Foundation.SAPI_SMOOTH _magSmoothInput;
        private Foundation.SAPI_SMOOTH _phaseSmoothInput;
        #endregion

        #region Constructors
        public SAPICmdMeasGetData()
        {
            _commnadID = (int)SAPI_CMDS.sapiCmdMeasGetData;
            // MeaDataOutput stays null until a non-empty reply gets through the type lookup.
            _meaDataOutput = null;
            // Starts as an empty list, so OutputBlocks is not null on a new object.
            OutputBlocks = new List<IDataBlockStructure>();
        }
        #endregion

        #region Properties
        public SAPI_GROUP_TYPE GroupTypeInput
        {
            get => _groupTypeInput;
            set => _groupTypeInput = value;
        }
        public string MeasNameInput
        {
            get => _measNameInput;
            set => _measNameInput = value;
        }
        public SAPI_DATA_TYPE DataTypeInput
        {
            get => _dataTypeInput;
            set => _dataTypeInput = value;
        }
        public SAPI_SMOOTH MagSmoothInput
        {
            get => _magSmoothInput;
            set => _magSmoothInput = value;
        }
        public SAPI_SMOOTH PhaseSmoothInput
        {
            get => _phaseSmoothInput;
            set => _phaseSmoothInput = value;
        }
        public SAPI_BAND SpecBandInput { get; set; }
        public bool IsAvgOutput { get; set; }
        public IMeasData MeaDataOutput => _meaDataOutput;
        public List<IDataBlockStructure> OutputBlocks { get; set; }
        #endregion

        #region ISAPIMsg - Members
        public override string GetParams
        {
            get
            {
                var sb = new StringBuilder();

                sb.AppendLine(string.Format("Type:{0}", (int)GroupTypeInput));
                sb.AppendLine(string.Format("Meas:{0}", MeasNameInput));
                // Only spectrum groups send the band. Every other group type sends the two
                // smoothing settings instead, and the band is not sent.
                if (GroupTypeInput != SAPI_GROUP_TYPE.Spec && GroupTypeInput != SAPI_GROUP_TYPE.E_LIVE_SPEC)
                {
                    sb.AppendLine(string.Format("SmoothMag:{0}", (int)MagSmoothInput));
                    sb.AppendLine(string.Format("SmoothPhs:{0}", (int)PhaseSmoothInput));
                }
                else
                {
                    sb.AppendLine(string.Format("Band:{0}", (int)SpecBandInput));
                }

                // A spectrum group therefore sends three lines and any other group four.
                return sb.ToString();
            }
        }

        public override bool ParseParameters(string parameters)
        {
            if (parameters == null)
            {
                return false;
            }
            // An empty reply returns true without touching MeaDataOutput, which is still null on a
            // fresh object; only null is refused.
            if (parameters.Equals(string.Empty))
            {
                return true;
            }
            var subParameters = parameters.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);
            var numLines = subParameters.Count();
            // Fewer than four lines are rejected before the type lookup, so a three-line reply
            // never creates an output object.
            if (numLines == 0 || numLines < 4)
            {
                return false;
            }
            // The object is stored before ParseData runs, so when ParseData fails MeaDataOutput
            // still holds that partly filled object while the method returns false.
            _meaDataOutput = GetOutputInstance(subParameters);
            if (_meaDataOutput == null ||
                !_meaDataOutput.ParseData(subParameters))
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Private
        /// <summary>
        /// Returns null only when no measurement type can be read from the lines; a type outside
        /// the four listed cases still gets LiveXferMeasData.
        /// </summary>
        private IMeasData GetOutputInstance(string[] outputParameters)
        {
            Foundation.SAPI_MEAS_TYPE measType;
            if (SAPIHelper.TryGetMeasurementType(outputParameters, out measType))
            {
                switch (measType)
                {
                    case Foundation.SAPI_MEAS_TYPE.E_LIVE_SPEC:
                        {
                            return new LiveSpecMeasData();
                        }
                    case Foundation.SAPI_MEAS_TYPE.E_LIVE_XFER:
                        {
                            return new LiveXferMeasData();
                        }
                    case Foundation.SAPI_MEAS_TYPE.E_AVG_SPEC:
                        {
                            return new AvgSpecMeasData();
                        }
                    case Foundation.SAPI_MEAS_TYPE.E_AVG_XFER:
                        {
                            return new AvgXferMeasData();
                        }
                    default:
                        return new LiveXferMeasData();
                }

            }

            return null;
        }
        #endregion
    }
}
