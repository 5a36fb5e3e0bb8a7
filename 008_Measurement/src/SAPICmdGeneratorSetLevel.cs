/*
 * Requests a generator gain and reads back the gain in the reply. InputGain is what is sent,
 * formatted with the invariant culture so the decimal mark is a dot; OutputGain is read-only and
 * only a parsed reply sets it.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
  public class SAPICmdGeneratorSetLevel : SAPIMsg, ISAPICmdGeneratorSetLevel
  {
    #region Data
    private float _inputGain;
    private float _outputGain;
    #endregion

    #region Constructors
    public SAPICmdGeneratorSetLevel()
    {
      _commnadID = (int)SAPI_CMDS.sapiCmdGeneratorSetLevel;
    }
    #endregion

    #region Properties
    public float InputGain
    {
      get => _inputGain;
      set => _inputGain = value;
    }
    /// <summary>
    /// Stays 0 until a reply parses.
    /// </summary>
    public float OutputGain => _outputGain;
    #endregion

    #region ISAPIMsg - Members
    public override string GetParams
    {
      get
      {
        var sb = new StringBuilder();

        sb.AppendLine(string.Format("Gain:{0}", InputGain.ToString(CultureInfo.InvariantCulture)));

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
      // The reply must be a single line: even a trailing line break adds an empty second element,
      // so numLines becomes 2 and the parse fails.
      if (numLines == 0 || numLines > 1)
      {
        return false;
      }
      if(numLines == 1)
      {
        float gain = 0;
        if (!SAPIHelper.TryParseGainKey(subParameters, out gain))
        {
          return false;
        }
        _outputGain = gain;
        return true;
      }

      return false;
    }
    #endregion
  }
}
