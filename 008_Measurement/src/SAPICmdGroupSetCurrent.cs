/*
 * Makes a named group of a given type current. One field serves both ways: the name set in
 * CurrentGroupNameInOut is sent as the Group line, and a parsed reply replaces it with the group
 * name the reply reports, while the reply's type replaces GroupTypeInput.
 */
using System.Linq;
using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
  public class SAPICmdGroupSetCurrent : SAPIMsg, ISAPICmdGroupSetCurrent
  {
    private const int NumLines = 2;

    //input
    private Foundation.SAPI_GROUP_TYPE _groupTypeInput;

    //input & output
    private string _groupNameInOut = string.Empty;

    public SAPICmdGroupSetCurrent()
    {
      _commnadID = (int)SAPI_CMDS.sapiCmdGroupSetCurrent;
    }

    #region Input
    public SAPI_GROUP_TYPE GroupTypeInput
    {
      get => _groupTypeInput;
      set => _groupTypeInput = value;
    }
    public string CurrentGroupNameInOut
    {
      get => _groupNameInOut;
      set => _groupNameInOut = value;
    }
    #endregion

    public override string GetParams
    {
      get
      {
        var sb = new StringBuilder();

        sb.AppendLine(string.Format("Type:{0}", (int)GroupTypeInput));
        // The name field starts empty, so if no name is set this line goes out as Group: with
        // nothing after it.
        sb.AppendLine(string.Format("Group:{0}", _groupNameInOut));

        return sb.ToString();
      }
    }

    public override bool ParseParameters(string parameters)
    {
      if (string.IsNullOrWhiteSpace(parameters))
      {
        return false;
      }
      string[] subParameters = parameters.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);
      int numLines = subParameters.Count();
      if (numLines == 0)
      {
        return false;
      }
      string parameter = string.Empty;
      // The name is stored before the type is checked, so a reply lacking a readable type returns
      // false after the name has already changed.
      if(!SAPIHelper.TryParseGroupNameKey(subParameters, out parameter))
      {
        return false;
      }
      _groupNameInOut = parameter;
      Foundation.SAPI_GROUP_TYPE groupType;
      if(!SAPIHelper.TryParseGroupType(subParameters, out groupType))
      {
        return false;
      }
      GroupTypeInput = groupType;
      return true;
    }
  }
}
