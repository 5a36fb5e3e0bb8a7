/*
 * Builds the average-set request and reads its reply. GetParams writes the group type and the
 * average as enum integers and the measurement name between them, one line each. ParseParameters
 * splits a reply into lines and reads the same three values back through SAPIHelper, overwriting
 * the properties a caller set for the request. Each reply value is stored as soon as it parses, so
 * a failure partway leaves the earlier properties already changed.
 */
using System.Linq;
using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
  public class SAPICmdAvgSet : SAPIMsg, ISAPICmdAvgSet
  {
    #region Data
    private const int NumLines = 3;
    private Foundation.SAPI_GROUP_TYPE _groupType;
    private string _measName;
    private Foundation.SAPI_AVERAGE _averageValue;
    #endregion

    #region Constructors
    public SAPICmdAvgSet()
    {
      _commnadID = (int)SAPI_CMDS.sapiCmdAvgSet;
    }
    #endregion

    #region Properties
    public SAPI_GROUP_TYPE GroupType
    {
      get => _groupType;
      set => _groupType = value;
    }
    public string MeasName
    {
      get => _measName;
      set => _measName = value;
    }
    public SAPI_AVERAGE AverageVal
    {
      get => _averageValue;
      set => _averageValue = value;
    }
    #endregion

    #region ISAPIMsg - Members
    public override string GetParams
    {
      get
      {
        var sb = new StringBuilder();

        sb.AppendLine(string.Format("Type:{0}", (int)GroupType));
        sb.AppendLine(string.Format("Meas:{0}", MeasName));
        sb.AppendLine(string.Format("Avg:{0}", (int)AverageVal));

        return sb.ToString();
      }
    }

    public override bool ParseParameters(string parameters)
    {
      if (parameters == null)
      {
        return false;
      }

      // An empty reply counts as success and leaves every property as it was; only null is
      // rejected.
      if (parameters.Equals(string.Empty))
      {
        return true;
      }
      // Listing CRLF before LF makes a Windows line break split once, so no carriage return is
      // left at the end of a line.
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
      GroupType = groupType;
      string parameter = string.Empty;
      if (!SAPIHelper.TryParseMeasKey(subParameters, out parameter))
      {
        return false;
      }
      MeasName = parameter;
      Foundation.SAPI_AVERAGE average;
      if (!SAPIHelper.TryParseAvgKey(subParameters, out average))
      {
        return false;
      }
      _averageValue = average;

      return true;
    }
    #endregion
  }
}
