/*
 * Asks for the channels of a group and which of them are running. The request sends the group type
 * and name. The reply must split into exactly five lines holding a channel count, a member list
 * and a running list; it may also repeat the group name and type, which then overwrite the inputs.
 * Channel names have quotes stripped and are appended to the two lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
    public class SAPICmdGroupGetStatus : SAPIMsg, ISAPICmdGroupGetStatus
    {
        private const int NumLines = 5;

        private Foundation.SAPI_GROUP_TYPE _groupTypeInput;
        private string _groupNameInput;
        private List<string> _channels;
        private List<string> _runningChannels;

        public SAPICmdGroupGetStatus()
        {
            _commnadID = (int)SAPI_CMDS.sapiCmdGroupGetStatus;
            // ParseParameters only adds to these lists, so parsing a second reply on the same
            // object keeps the first reply's channels too.
            _channels = new List<string>();
            _runningChannels = new List<string>();
        }

        #region Input Interface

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
        public override string GetParams
        {
            get
            {
                var sb = new StringBuilder();

                sb.AppendLine(string.Format("Type:{0}", (int)GroupTypeInput));
                sb.AppendLine(string.Format("Group:{0}", GroupNameInput));

                return sb.ToString();
            }
        }

        #endregion

        #region Output Interface
        public List<string> Channels => _channels;
        public List<string> RunningChannels => _runningChannels;

        public override bool ParseParameters(string parameters)
        {
            if (string.IsNullOrWhiteSpace(parameters))
            {
                return false;
            }
            string[] subParameters = parameters.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);
            int numLines = subParameters.Count();
            if (numLines != NumLines)
            {
                return false;
            }
            string parameter = string.Empty;
            // A missing group name or type does not fail the parse; the inputs just keep their
            // request values.
            if (SAPIHelper.TryParseGroupNameKey(subParameters, out parameter))
            {
                GroupNameInput = parameter;
            }
            Foundation.SAPI_GROUP_TYPE groupType;
            if (SAPIHelper.TryParseGroupType(subParameters, out groupType))
            {
                GroupTypeInput = groupType;
            }
            int nChannels = 0;
            if (!SAPIHelper.TryParseNumbersKey(subParameters, out nChannels))
            {
                return false;
            }

            string[] arr = new string[0];
            if (SAPIHelper.TryParseMemeberKey(subParameters, out arr))
            {
                // Members are used only if their count equals the channel count; on a mismatch
                // Channels stays empty and parsing goes on.
                if (arr.Count() == nChannels)
                {
                    foreach (var p in arr)
                    {
                        var parameterValue = ParseForEndChar(p);

                        // Quotes are removed after ParseForEndChar, so a member written in quotes
                        // as "ch1" is stored as ch1.
                        _channels.Add(parameterValue.Replace("\"", ""));
                    }
                }
            }

            string[] arrOfRunningChannels = new string[0];
            if (SAPIHelper.TryParseRunningMemebersKey(subParameters, out arrOfRunningChannels))
            {
                // Running channels may be fewer than the total but not more; with 3 channels a
                // running list of 4 fails, though Channels is already filled.
                if (arrOfRunningChannels.Count() <= nChannels)
                {
                    foreach (var p in arrOfRunningChannels)
                    {
                        var parameterValue = ParseForEndChar(p);

                        parameterValue = parameterValue.Replace("\"", "");
                        if (!string.IsNullOrWhiteSpace(parameterValue))
                            _runningChannels.Add(parameterValue);
                    }

                    return true;
                }
            }

            // Reached when the running list is missing or too long, so success requires that list
            // to parse; blank entries in it are only skipped.
            return false;
        }
        #endregion
    }
}
