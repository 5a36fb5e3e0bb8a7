/*
 * Defines the request and reply objects for the measurement command set. SAPIMsgFactory maps a
 * command ID to its class and falls back to a plain SAPIMsg. Each command class sets _commnadID in
 * its constructor and supplies request parameter text through GetParams. It fills its outputs from
 * reply text in ParseParameters, which splits the text on CRLF or LF and reads Key:value lines,
 * either by itself or through SAPIHelper. The base SAPIMsg sends empty parameters and accepts any
 * reply. The header classes only hold values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Foundation.Interfaces;

namespace Measurement
{
	#region Msg Headers
	public class SAPIMsgHeader
	{
		public int HaderVersion { get; set; }
		public int APIVersion { get; set; }
		public int MessageID { get; set; }
		public int CommandID { get; set; }
		public SAPI_ERROR ErrorID { get; set; }
		public int ParamsSize { get; set; }
		public string Parameters { get; set; }
	}

	public class SAPIPacketHeader
	{
		public int Signature { get; set; }
		public int MessageSize { get; set; }
	}

	#endregion

	public class SAPIMsgFactory
	{
		/// <summary>
		/// An ID with no case here returns a base SAPIMsg whose CommandID stays -1.
		/// </summary>
		public static ISAPIMsg Create(int commnadID)
		{
			switch ((SAPI_CMDS)commnadID)
			{
				//SAPAI General Commands
				case SAPI_CMDS.sapiCmdEcho:
					return new SAPICmdEcho();
				case SAPI_CMDS.sapiCmdGetAPIVersions:
					return new SAPICmdGetAPIVersions();
				case SAPI_CMDS.sapiCmdGetSmaartVersion:
					return new SAPICmdGetSmaartVersion();

				//SAPAI Group Commands
				case SAPI_CMDS.sapiCmdGroupGetNames:
					return new SAPICmdGroupGetNames();
				case SAPI_CMDS.sapiCmdGroupGetStatus:
					return new SAPICmdGroupGetStatus();
				case SAPI_CMDS.sapiCmdGroupGetCurrent:
					return new SAPICmdGroupGetCurrent();

				//SAPAI Meas Commands
				case SAPI_CMDS.sapiCmdMeasGetStatus:
					return new SAPICmdMeasGetStatus();
				case SAPI_CMDS.sapiCmdMeasGetData:
					return new SAPICmdMeasGetData();
				case SAPI_CMDS.sapiCmdMeasStart:
					return new SAPICmdMeasStart();
				case SAPI_CMDS.sapiCmdMeasStop:
					return new SAPICmdMeasStop();

				//SAPAI Delay
				case SAPI_CMDS.sapiCmdDelayFind:
					return new SAPICmdDelayFind();
				case SAPI_CMDS.sapiCmdDelaySet:
					return new SAPICmdDelaySet();

				//SAPI Averaging
				case SAPI_CMDS.sapiCmdAvgSet:
					return new SAPICmdAvgSet();

				//SAPI Generator
				case SAPI_CMDS.sapiCmdGeneratorGetStatus:
					return new SAPICmdGeneratorGetStatus();
				case SAPI_CMDS.sapiCmdGeneratorStart:
					return new SAPICmdGeneratorStart();
				case SAPI_CMDS.sapiCmdGeneratorStop:
					return new SAPICmdGeneratorStop();
				case SAPI_CMDS.sapiCmdGeneratorSetLevel:
					return new SAPICmdGeneratorSetLevel();

				//SAPI Trace
				case SAPI_CMDS.sapiCmdTraceCapture:
					return new SAPICmdTraceCapture();

				default:
					return new SAPIMsg();
			}
		}
	}

	public class SAPIMsg : ISAPIMsg
	{
		protected const string TypeKey = "Type:";
		protected const string GroupKey = "Group:";
		protected const string NumKey = "Num:";
		protected const string MembersKey = "Members:";
		protected const string RunningMemKey = "Running:";
		protected const string MeasKey = "Meas:";
		protected const string FFTKey = "FFT:";
		protected const string AvgKey = "Avg:";
		protected const string WindowKey = "Window:";
		protected const string SampleRateKey = "SR:";
		protected const string BitDepthKey = "BD:";
		protected const string DeviceMeaKey = "DevMea:";
		protected const string ChannelMeaKey = "ChMea:";
		protected const string DeviceRefKey = "DevRef:";
		protected const string ChannelRefKey = "ChRef:";
		protected const string DelayKey = "Delay:";
		protected const string TrackStateKey = "Track:";
		protected const string MagThresKey = "MagThresh:";
		protected const string AvgFormKey = "AvgForm:";
		protected const string MagSmoothKey = "SmoothMag:";
		protected const string PhaseSmoothKey = "SmoothPhs:";

		protected const string DevOutKey = "DevOut:";
		protected const string ChOut1Key = "ChOut1:";
		protected const string ChOut2Key = "ChOut2";


		#region Object Level Usage
		/// <summary>
		/// Stays -1 unless a subclass constructor assigns its command.
		/// </summary>
		protected int _commnadID = -1;

		public int CommandID { get { return _commnadID; } }

		public virtual string GetParams
		{
			get
			{
				return string.Empty;
			}
		}
		#endregion

		#region Response Array Parser

		public virtual bool ParseParameters(string parameters)
		{
			return true;
		}


		/// <summary>
		/// Same rule as SAPIHelper.ParseForEndChar: any NUL removes the last character.
		/// </summary>
		protected string ParseForEndChar(string inputText)
		{
			if (!string.IsNullOrWhiteSpace(inputText))
			{
				if (inputText.Contains(((char)0)))
				{
					var ss = inputText.Substring(0, inputText.Length - 1);
					return ss;
				}

				return inputText;
			}

			return string.Empty;
		}

		#endregion
	}

	#region Echo
	public class SAPICmdEcho : SAPIMsg, ISAPICmdEcho
	{
		public SAPICmdEcho()
		{
			_commnadID = ((int)SAPI_CMDS.sapiCmdEcho);
		}

		string _inputMsg;
		string _outputMsg;

		public string InputMsg { get { return _inputMsg; } set { _inputMsg = value; } }

		public string OutputMsg { get { return _outputMsg; } set { _outputMsg = value; } }

		public override string GetParams { get { return InputMsg; } }

		/// <summary>
		/// Any non-null reply, including an empty one, is stored unchanged with no NUL removal.
		/// </summary>
		public override bool ParseParameters(string parameters)
		{
			if (parameters == null)
				return false;

			_outputMsg = parameters;
			return true;
		}
	}
	#endregion

	#region API Version

	public class SAPICmdGetAPIVersions : SAPIMsg
	{
		string _defaultMsg = string.Empty;
		const string APIVersionKey = "Version:";
		List<string> _supportedApiVersions;

		public SAPICmdGetAPIVersions()
		{
			_commnadID = ((int)SAPI_CMDS.sapiCmdGetAPIVersions);
			_supportedApiVersions = new List<string>();
		}

		public string DefaultMsg { get { return _defaultMsg; } }
		public List<string> SupportedAPIVersion
		{
			get { return _supportedApiVersions; }
		}

		public override string GetParams
		{
			get
			{
				return DefaultMsg;
			}
		}


		public override bool ParseParameters(string parameters)
		{
			if (string.IsNullOrWhiteSpace(parameters))
				return false;

			// Replies parsed here must be a single line, so "Version:1\n" splits into two lines
			// and is rejected.
			var lines = parameters.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
			var numLines = lines.Count();

			if (numLines == 0)
				return false;

			//API Version is the only param in the message
			if (numLines == 1 && lines[0].StartsWith(APIVersionKey))
			{
				// "Version:1,2\0" gives "1" and "2\0", and the NUL is dropped from the last piece.
				// Blank pieces are skipped but the method still returns true. Parsed versions are
				// appended, so parsing twice accumulates entries.
				var apiVersionStrings = lines[0].Substring(APIVersionKey.Length).Split(',');
				if (apiVersionStrings.Count() > 0)
				{

					foreach (var s in apiVersionStrings)
					{
						var trimmedAPiString = ParseForEndChar(s);
						if (!string.IsNullOrWhiteSpace(trimmedAPiString))
						{
							_supportedApiVersions.Add(trimmedAPiString);
						}
					}
					return true;
				}
				return false;
			}
			return false;
		}
	}

	public class SAPICmdGetSmaartVersion : SAPIMsg
	{
		const string APIVersionKey = "Version:";
		string _smaartVersion;
		string _defaultMsg = string.Empty;

		public SAPICmdGetSmaartVersion()
		{
			_commnadID = ((int)SAPI_CMDS.sapiCmdGetSmaartVersion);
		}

		public string DefaultMsg { get { return _defaultMsg; } }
		public string SmaartVersion { get { return _smaartVersion; } }

		public override string GetParams
		{
			get
			{
				return DefaultMsg;
			}
		}

		//Version:
		public override bool ParseParameters(string parameters)
		{
			if (string.IsNullOrWhiteSpace(parameters))
				return false;

			var lines = parameters.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
			var numLines = lines.Count();

			if (numLines == 0)
				return false;

			// Accepts only a single line starting with the key; the value has any NUL dropped and
			// surrounding whitespace trimmed, so "Version: 4.2 " stores "4.2".
			if (numLines == 1 && lines[0].StartsWith(APIVersionKey))
			{

				var versionString = lines[0].Substring(APIVersionKey.Length);
				versionString = ParseForEndChar(versionString);

				if (!string.IsNullOrWhiteSpace(versionString))
				{
					_smaartVersion = versionString.Trim();
					return true;
				}
			}

			return false;
		}
	}

	#endregion

	public class SAPICmdGroupGetNames : SAPIMsg, ISAPICmdGroupGetNames
	{
		#region Fields

		const int NumLines = 3;
		SAPI_GROUP_TYPE _groupTypeInput;
		List<string> _groupNames;

		#endregion

		public SAPICmdGroupGetNames()
		{
			_groupTypeInput = SAPI_GROUP_TYPE.MEASUREMENT;
			_commnadID = ((int)SAPI_CMDS.sapiCmdGroupGetNames);

			_groupNames = new List<string>();
		}

		public SAPI_GROUP_TYPE GroupTypeInput
		{
			get { return _groupTypeInput; }
			set { _groupTypeInput = value; }
		}

		public override string GetParams
		{
			get
			{
				// The enum is sent as its numeric value, not its name.
				return string.Format("Type:{0}", (int)GroupTypeInput);
			}
		}

		public List<string> GroupNamesOutput
		{
			get { return _groupNames; }
		}

		public override bool ParseParameters(string parameters)
		{
			if (string.IsNullOrWhiteSpace(parameters))
			{
				return false;
			}

			var parameterLines = parameters.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
			var numLines = parameterLines.Count();

			if (numLines == 0)
				return false;

			SAPI_GROUP_TYPE gType;
			// A Type line in the reply overwrites the requested group type only when it parses.
			if (SAPIHelper.TryParseGroupType(parameterLines, out gType))
			{
				GroupTypeInput = gType;
			}

			int num = 0;
			// When the Num line is missing, num stays 0. Because Split always yields at least one
			// member, the count check below then fails.
			SAPIHelper.TryParseNumbersKey(parameterLines, out num);

			string[] members = new string[] { };
			// The member count must equal Num exactly. With "Num:2" and "Members:\"A\",\"B\"\0"
			// the pieces are "\"A\"" and "\"B\"\0". The loop drops the NUL and the quotes, leaving
			// A and B. Names are appended, so a second parse adds to the list.
			if (SAPIHelper.TryParseMemeberKey(parameterLines, out members) && members != null && members.Count() == num)
			{
				foreach (var m in members)
				{
					var encodedGrpName = ParseForEndChar(m);
					_groupNames.Add(encodedGrpName.Replace("\"", ""));
				}

				return true;
			}

			return false;
		}
	}
}
