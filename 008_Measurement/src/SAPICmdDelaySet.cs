/*
 * Sets the delay of one measurement and reads back the values the reply holds. GetParams sends the
 * name and the delay. ParseParameters needs a reply of exactly two lines with the same two keys
 * and overwrites both properties, so after a successful call they show the reply's values rather
 * than the requested ones.
 */
using System.Linq;
using System.Text;
using Foundation;
using Foundation.Interfaces;
using System.Globalization;

namespace Measurement
{
  public class SAPICmdDelaySet : SAPIMsg, ISAPICmdDelaySet
  {
    #region  Data
    private string _measNameInput;
    private float _delayInOut;
    #endregion

    #region Constructors
    public SAPICmdDelaySet()
    {
      _commnadID = (int)SAPI_CMDS.sapiCmdDelaySet;
    }
    #endregion

    #region Properties
    public string MeasNameInput
    {
      get => _measNameInput;
      set => _measNameInput = value;
    }
    public float DelayInOut
    {
      get => _delayInOut;
      set => _delayInOut = value;
    }
    #endregion

    #region ISAPIMsg - Members
    public override string GetParams
    {
      get
      {
        var sb = new StringBuilder();

        sb.AppendLine(string.Format("Meas:{0}", MeasNameInput));
        // The invariant culture keeps a dot as the decimal mark, so 2.5 is sent as Delay:2.5 even
        // where the machine culture writes 2,5.
        sb.AppendLine(string.Format("Delay:{0}", DelayInOut.ToString(CultureInfo.InvariantCulture)));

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
      if(numLines == 0 || numLines != 2)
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
      _delayInOut = fValue;
      return true;
    }
    #endregion
  }
}
