/*
 * Asks which group of a given type is current. The request sends the type as its enum integer. The
 * reply must name the group and repeat a type; ParseParameters stores the name in
 * CurrentGroupNameOutput and writes the reply's type over GroupTypeInput.
 */
using System.Linq;
using System.Text;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
    public class SAPICmdGroupGetCurrent : SAPIMsg, ISAPICmdGroupGetCurrent
    {
        private const int NumLines = 2;

        //input
        private Foundation.SAPI_GROUP_TYPE _groupTypeInput;
        //output
        private string _groupNameOutput = string.Empty;

        public SAPICmdGroupGetCurrent()
        {
            _commnadID = (int)SAPI_CMDS.sapiCmdGroupGetCurrent;
        }

        #region Input
        public SAPI_GROUP_TYPE GroupTypeInput
        {
            get => _groupTypeInput;
            set => _groupTypeInput = value;
        }
        #endregion

        #region Output
        /// <summary>
        /// Reads as an empty string, not null, until a reply parses, because the field starts
        /// empty.
        /// </summary>
        public string CurrentGroupNameOutput => _groupNameOutput;
        #endregion

        public override string GetParams
        {
            get
            {
                var sb = new StringBuilder();

                sb.AppendLine(string.Format("Type:{0}", (int)GroupTypeInput));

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
            // The name is stored before the type is checked, so a reply with a valid name but no
            // readable type still changes the output name while returning false.
            if (!SAPIHelper.TryParseGroupNameKey(subParameters, out parameter))
            {
                return false;
            }
            _groupNameOutput = parameter;
            Foundation.SAPI_GROUP_TYPE groupType;
            if (!SAPIHelper.TryParseGroupType(subParameters, out groupType))
            {
                return false;
            }
            GroupTypeInput = groupType;
            return true;
        }
    }
}
