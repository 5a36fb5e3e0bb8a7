/*
 * Starts the generator with a request that has no parameters; the reply is accepted only when it
 * is null, empty or whitespace, and any text in it counts as failure.
 */
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
  public class SAPICmdGeneratorStart : SAPIMsg, ISAPICmdGeneratorStart
  {
    #region Constructors
    public SAPICmdGeneratorStart()
    {
      _commnadID = (int)SAPI_CMDS.sapiCmdGeneratorStart;
    }
    #endregion

    #region ISAPIMsg - Members
    public override string GetParams { get => string.Empty; }

    public override bool ParseParameters(string parameters)
    {
      if (string.IsNullOrWhiteSpace(parameters))
      {
        return true;
      }

      return false;
    }
    #endregion
  }
}
