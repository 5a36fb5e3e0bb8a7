/*
 * Queries the generator state with a request that has no parameters. ParseParameters reads three
 * values from the reply, an on/off state, a gain and a noise name, and stores each as soon as it
 * parses, so a failure leaves the earlier outputs changed. The state and noise lines are looked up
 * here directly: each is the first line that starts with its key, and the text after the key is
 * passed through ParseForEndChar.
 */
using System;
using System.Linq;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
    public class SAPICmdGeneratorGetStatus : SAPIMsg, ISAPICmdGeneratorGetStatus
    {
        #region Data
        private const int NumLines = 6;
        private bool _isOnOutput;
        private float _gainOutput;
        private string _noiseNameOutput;
        #endregion

        #region Constructors
        public SAPICmdGeneratorGetStatus()
        {
            _commnadID = (int)SAPI_CMDS.sapiCmdGeneratorGetStatus;
        }
        #endregion

        #region Properties
        public bool IsOnOutput => _isOnOutput;
        public float GainOutput => _gainOutput;
        public string NoiseNameOutput => _noiseNameOutput;
        #endregion

        #region ISAPIMsg - Members
        public override string GetParams { get => string.Empty; }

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

            //Is On
            string state = subParameters.FirstOrDefault(d => d.StartsWith(SAPIHelper.StateKey));
            if (state == null)
            {
                return false;
            }
            string parameterValue = state.Substring(SAPIHelper.StateKey.Length);
            parameterValue = ParseForEndChar(parameterValue);
            int stateValue;
            // The state must be an integer; text such as "on" or an empty value fails the whole
            // parse.
            if (string.IsNullOrWhiteSpace(parameterValue) || !int.TryParse(parameterValue, out stateValue))
            {
                return false;
            }
            // Only the value 1 means on; 0, 2 or -1 all give false.
            _isOnOutput = stateValue == 1 ? true : false;
            //Gain
            float gain = 0;
            // Gain goes through SAPIHelper, like the keyed values of the other commands.
            if (!SAPIHelper.TryParseGainKey(subParameters, out gain))
            {
                return false;
            }
            _gainOutput = gain;
            //Noise Name
            string noiseName = subParameters.FirstOrDefault(d => d.StartsWith(SAPIHelper.NoiseKey));
            if (noiseName == null)
            {
                return false;
            }
            string noiseValue = noiseName.Substring(SAPIHelper.NoiseKey.Length);
            noiseValue = ParseForEndChar(noiseValue);
            // A blank noise name is rejected rather than stored as empty.
            if (string.IsNullOrWhiteSpace(noiseValue))
            {
                return false;
            }
            _noiseNameOutput = noiseValue;

            return true;
        }
        #endregion
    }
}
