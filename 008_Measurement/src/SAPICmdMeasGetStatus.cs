/*
 * Requests the status of one measurement in a named group. GetParams sends the group type, group
 * name and measurement name. ParseParameters chooses a status class from the measurement type in
 * the reply and has it parse all lines, exposing the result as MeaStatusOutput.
 */
using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
  public class SAPICmdMeasGetStatus : SAPIMsg, ISAPICmdMeasGetStatus
  {
    #region Data
    private SAPI_GROUP_TYPE _groupTypeInput;
    private string _groupNameInput;
    private string _measNameInput;
    private IMeasData _meaStatusOutput;
    #endregion

    #region Constructors
    public SAPICmdMeasGetStatus()
    {
      _commnadID = (int)SAPI_CMDS.sapiCmdMeasGetStatus;
    }
    #endregion

    #region Properties
    public SAPI_GROUP_TYPE GroupTypeInput
    {
      get => _groupTypeInput;
      set => _groupTypeInput = value;
    }
    public string GroupNameInput
    {
      get => _groupNameInput;
      set => _groupNameInput = value;
    }
    public string MeasNameInput
    {
      get => _measNameInput;
      set => _measNameInput = value;
    }
    public IMeasData MeaStatusOutput => _meaStatusOutput;
    #endregion

    #region ISAPIMsg - Members
    public override string GetParams
    {
      get
      {
        var sb = new StringBuilder();

        sb.AppendLine(string.Format("Type:{0}", (int)GroupTypeInput));
        sb.AppendLine(string.Format("Group:{0}", GroupNameInput));
        sb.AppendLine(string.Format("Meas:{0}", MeasNameInput));

        return sb.ToString();
      }
    }

    public override bool ParseParameters(string parameters)
    {
      // Unlike the data request, an empty reply is refused here, and no line count is checked
      // before the type lookup.
      if (string.IsNullOrWhiteSpace(parameters))
      {
        return false;
      }
      string[] subParameters = parameters.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);
      // Assigned before ParseData, so a failed parse still leaves the new, partly filled object in
      // MeaStatusOutput; a reply without a readable type sets it to null.
      _meaStatusOutput = GetOutputInstance(subParameters);
      if(_meaStatusOutput == null)
      {
        return false;
      }
      if(!_meaStatusOutput.ParseData(subParameters))
      {
        return false;
      }

      return true;
    }
    #endregion

    #region Private
    /// <summary>
    /// Maps the four measurement types to their status classes; any other value falls back to the
    /// live transfer status, and null comes back only when no type can be read.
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
              return (IMeasData)new LiveSpecMeasStatus();
            }
          case Foundation.SAPI_MEAS_TYPE.E_LIVE_XFER:
            {
              return (IMeasData)new LiveXferMeasStatus();
            }
          case Foundation.SAPI_MEAS_TYPE.E_AVG_SPEC:
            {
              return (IMeasData)new AvgSpecMeasStatus();
            }
          case Foundation.SAPI_MEAS_TYPE.E_AVG_XFER:
            {
              return (IMeasData)new AvgXferMeasStatus();
            }
          default:
            return (IMeasData)new LiveXferMeasStatus();
        }
        
      }

      return null;
    }
    #endregion
  }
}
