/*
 * Stops one measurement of a given group type. The request sends the type as an integer and the
 * measurement name. The reply's type and name land only in GroupTypeOutput and MeasNameOutput, so
 * the input properties still show what was requested after parsing.
 */
using System.Linq;
using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
  public class SAPICmdMeasStop : SAPIMsg, ISAPICmdMeasStop
  {
    #region Data
    private const int NumLines = 2;
    private Foundation.SAPI_GROUP_TYPE _groupTypeInput;
    private string _measNameInput;
    private Foundation.SAPI_GROUP_TYPE _groupTypeOutput;
    private string _measNameOutput;
    #endregion

    #region Constructors
    public SAPICmdMeasStop()
    {
      _commnadID = (int)SAPI_CMDS.sapiCmdMeasStop;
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
    public SAPI_GROUP_TYPE GroupTypeOutput => _groupTypeOutput;
    /// <summary>
    /// Both outputs keep their defaults, the enum's zero value and null, until a reply parses.
    /// </summary>
    public string MeasNameOutput => _measNameOutput;
    #endregion

    #region ISAPIMsg - Members
    public override string GetParams
    {
      get
      {
        var sb = new StringBuilder();

        sb.AppendLine(string.Format("Type:{0}", (int)GroupTypeInput));
        sb.AppendLine(string.Format("Meas:{0}", MeasNameInput));

        return sb.ToString();
      }
    }

    public override bool ParseParameters(string parameters)
    {
      if (string.IsNullOrWhiteSpace(parameters))
      {
        return false;
      }
      // CRLF is listed first so a Windows line break is consumed whole and no carriage return
      // stays on a line.
      string[] subParameters = parameters.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);
      int numLines = subParameters.Count();
      if (numLines == 0)
      {
        return false;
      }
      Foundation.SAPI_GROUP_TYPE groupType;
      if (!SAPIHelper.TryParseGroupType(subParameters, out groupType))
      {
        return false;
      }
      // The type is written before the name is read, so a failed name lookup leaves a changed
      // GroupTypeOutput behind a false result.
      _groupTypeOutput = groupType;
      string parameter = string.Empty;
      if (!SAPIHelper.TryParseMeasKey(subParameters, out parameter))
      {
        return false;
      }
      _measNameOutput = parameter;
      return true;
    }
    #endregion
  }
}
