/*
 * Asks for the delay of one measurement. The request carries only the measurement name, and the
 * reply must hold that name and the found delay. ParseParameters writes the reply's name over
 * MeasNameInput and stores the delay in the read-only DelayOutput, which stays 0 until a reply
 * parses.
 */
using System.Linq;
using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
  public class SAPICmdDelayFind : SAPIMsg, ISAPICmdDelayFind
  {
    #region  Data
    private string _measNameInput;
    private float _delayOutput;
    #endregion

    #region Constructors
    public SAPICmdDelayFind()
    {
      _commnadID = (int)SAPI_CMDS.sapiCmdDelayFind;
    }
    #endregion

    #region Properties
    public string MeasNameInput
    {
      get => _measNameInput;
      set => _measNameInput = value;
    }
    public float DelayOutput => _delayOutput;
    #endregion

    #region ISAPIMsg - Members
    public override string GetParams
    {
      get
      {
        var sb = new StringBuilder();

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
      string[] subParameters = parameters.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);
      int numLines = subParameters.Count();
      // The reply must split into exactly two lines; a reply that ends with a line break splits
      // into three, the last one empty, and is rejected.
      if (numLines == 0 || numLines != 2)
      {
        return false;
      }
      string parameter = string.Empty;
      if(!SAPIHelper.TryParseMeasKey(subParameters, out parameter))
      {
        return false;
      }
      _measNameInput = parameter;
      float fValue = 0;
      if(!SAPIHelper.TryParseDelayKey(subParameters, out fValue))
      {
        return false;
      }
      _delayOutput = fValue;
      return true;
    }
    #endregion
  }
}
