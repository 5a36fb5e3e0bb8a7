/*
 * Asks for a measurement's trace to be captured under a given name. GetParams sends the group type
 * as an integer, the measurement name and the capture name, one line each; the reply is not
 * examined.
 */
using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
  public class SAPICmdTraceCapture : SAPIMsg, ISAPICmdTraceCapture
  {
    #region Data
    private SAPI_GROUP_TYPE _paramTypeInput;
    private string _measNameInput;
    private string _capTraceNameInput;
    #endregion

    #region Constructors
    public SAPICmdTraceCapture()
    {
      _commnadID = (int)SAPI_CMDS.sapiCmdTraceCapture;
    }
    #endregion

    #region Properties
    public SAPI_GROUP_TYPE ParamTypeInput
    {
      get => _paramTypeInput;
      set => _paramTypeInput = value;
    }
    public string MeasNameInput
    {
      get => _measNameInput;
      set => _measNameInput = value;
    }
    public string CapTraceNameInput
    {
      get => _capTraceNameInput;
      set => _capTraceNameInput = value;
    }
    #endregion

    #region ISAPIMsg - Members
    public override string GetParams
    {
      get
      {
        var sb = new StringBuilder();

        sb.AppendLine(string.Format("Type:{0}", (int)ParamTypeInput));
        sb.AppendLine(string.Format("Meas:{0}", MeasNameInput));
        // An unset capture name is null, which string.Format turns into an empty value after
        // Capture:.
        sb.AppendLine(string.Format("Capture:{0}", CapTraceNameInput));

        return sb.ToString();
      }
    }

    public override bool ParseParameters(string parameters)
    {
      // Any reply, including null or empty text, counts as success and no property is changed.
      return true;
    }
    #endregion
  }
}
