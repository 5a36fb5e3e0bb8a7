/*
 * Parses reply parameter text that has already been split into lines of the form Key:value. Each
 * TryParse method finds the first line starting with its key, strips the key, drops a trailing NUL
 * through ParseForEndChar, and converts the rest to an enum, number, string or string array. When
 * the line is missing or the conversion fails, it returns false with a default out value.
 * TryGetMeasurementType instead reads two lines at fixed positions. The key fields are shared with
 * the message classes, which call these parsers.
 */
using System;
using System.Linq;
using Foundation;
namespace Measurement
{
	public class SAPIHelper
	{
		/// <summary>
		/// Zero-based positions of the measurement-name and type lines used by
		/// TryGetMeasurementType.
		/// </summary>
		private const short CHANNEL_NAME_INDEX = 2;
		private const short MEASUREMENT_TYPE_INDEX = 3;

		/// <summary>
		/// Lines are matched with StartsWith, so a line must begin with the exact key text, colon
		/// included.
		/// </summary>
		public static string TypeKey = "Type:";
		public static string GroupKey = "Group:";
		public static string NumKey = "Num:";
		public static string MembersKey = "Members:";
		public static string RunningMemKey = "Running:";
		public static string StateKey = "State:";
		public static string MeasKey = "Meas:";
		public static string CalOffsetKey = "CalOffset:";
		public static string BandKey = "Band:";
		public static string FFTKey = "FFT:";
		public static string AvgKey = "Avg:";
		public static string WindowKey = "Window:";
		public static string SampleRateKey = "SR:";
		public static string BitDepthKey = "BD:";
		public static string DeviceMeaKey = "DevMea:";
		public static string ChannelMeaKey = "ChMea:";
		public static string DeviceRefKey = "DevRef:";
		public static string ChannelRefKey = "ChRef:";
		public static string DelayKey = "Delay:";
		public static string TrackStateKey = "Track:";
		public static string MagThresKey = "MagThresh:";
		public static string AvgFormKey = "AvgForm:";
		public static string MagSmoothKey = "SmoothMag:";
		public static string PhaseSmoothKey = "SmoothPhs:";
		public static string ResolutionKey = "Resolution:";
		public static string InvalidKey = "Invalid:";
		public static string TimestampKey = "Timestamp:";
		public static string InstantKey = "Inst:";
		public static string CohWeightKey = "CohWeight:";
		public static string NoiseKey = "Noise:";
		public static string GainKey = "Gain:";

		#region Completed 
		/// <summary>
		/// Gets the inputText and parse for EndChar, if it exists
		/// </summary>
		/// <param name="inputText"></param>
		/// <returns></returns>
		public static string ParseForEndChar(string inputText)
		{
			// If a NUL appears anywhere, the last character is removed, so "FFT\0" becomes "FFT".
			// Null, empty or whitespace-only input returns an empty string.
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

		public static bool TryGetMeasurementType(string[] parameterLines, out SAPI_MEAS_TYPE measType)
		{
			// At least four lines are required. The prefixes are not checked: the first
			// MeasKey.Length and TypeKey.Length characters are removed whatever they are, and a
			// line shorter than its key throws.
			if (parameterLines == null || parameterLines.Count() <= MEASUREMENT_TYPE_INDEX)
			{
				measType = SAPI_MEAS_TYPE.NULL;
				return false;
			}

			var measurementName = parameterLines[CHANNEL_NAME_INDEX].Substring(SAPIHelper.MeasKey.Length);
			measurementName = ParseForEndChar(measurementName);

			var measurementTypeString = parameterLines[MEASUREMENT_TYPE_INDEX].Substring(SAPIHelper.TypeKey.Length);
			measurementTypeString = ParseForEndChar(measurementTypeString);

			// Enum.TryParse also accepts numeric text, so "Type:3" parses to the value 3. Both the
			// type and a non-blank name are needed for true, but measType is set even when the
			// name is blank.
			return Enum.TryParse(measurementTypeString, out measType) && !string.IsNullOrWhiteSpace(measurementName);
		}

		public static bool TryParseGroupType(string[] lines, out SAPI_GROUP_TYPE groupType)
		{
			// Stays 0 when no Type line exists; Enum.TryParse resets it to 0 when the text does
			// not parse.
			groupType = 0;
			var groupTypeLine = lines.FirstOrDefault(i => i.StartsWith(SAPIHelper.TypeKey));

			if (groupTypeLine != null)
			{
				string type = groupTypeLine.Substring(SAPIHelper.TypeKey.Length);
				type = ParseForEndChar(type);
				if (string.IsNullOrWhiteSpace(type) || !Enum.TryParse(type, out groupType))
				{
					return false;
				}
				return true;
			}

			return false;
		}

		public static bool TryParseMeasType(string[] lines, out SAPI_MEAS_TYPE measType)
		{
			// Starts as FFT, which remains when no Type line exists; a Type line that fails to
			// parse leaves it at 0 instead.
			measType = SAPI_MEAS_TYPE.FFT;
			var measTypeLine = lines.FirstOrDefault(i => i.StartsWith(SAPIHelper.TypeKey));

			if (measTypeLine != null)
			{
				string type = measTypeLine.Substring(SAPIHelper.TypeKey.Length);
				type = ParseForEndChar(type);
				if (string.IsNullOrWhiteSpace(type) || !Enum.TryParse(type, out measType))
				{
					return false;
				}
				return true;
			}
			return false;
		}

		public static bool TryParseNumbersKey(string[] lines, out int num)
		{
			num = 0;
			// "Num:3" yields 3. Int32.TryParse here uses the current culture.
			var numsLine = lines.FirstOrDefault(i => i.StartsWith(NumKey));

			if (numsLine != null)
			{
				string numsString = numsLine.Substring(NumKey.Length);
				numsString = ParseForEndChar(numsString);

				if (Int32.TryParse(numsString, out num))
				{
					return true;
				}

			}
			return false;
		}

		public static bool TryParseMemeberKey(string[] lines, out string[] members)
		{
			members = new string[] { };

			string membersLine = lines.FirstOrDefault(i => i.StartsWith(MembersKey));

			if (membersLine != null)
			{
				var membersString = membersLine.Substring(MembersKey.Length);
				// The pieces keep their quotes and are not passed through ParseForEndChar, so
				// "Members:\"A\",\"B\"" gives "\"A\"" and "\"B\"". Split always returns at least
				// one piece, so an empty list gives one empty member and still returns true.
				members = membersString.Split(',');

				if (members != null && members.Count() > 0)
				{
					return true;
				}
			}

			return false;
		}

		public static bool TryParseGroupNameKey(string[] lines, out string groupName)
		{
			groupName = string.Empty;
			var groupNameLine = lines.FirstOrDefault(i => i.StartsWith(GroupKey));
			if (groupNameLine != null)
			{
				// Returns true whenever the line exists, even if the name ends up empty after the
				// NUL and quotes are removed.
				groupName = groupNameLine.Substring(SAPIHelper.GroupKey.Length);
				groupName = ParseForEndChar(groupName);
				groupName = groupName.Replace("\"", "");
				return true;
			}

			return false;
		}

		public static bool TryParseRunningMemebersKey(string[] lines, out string[] runningMem)
		{
			runningMem = new string[] { };
			var runningMembersLine = lines.FirstOrDefault(i => i.StartsWith(RunningMemKey));

			if (runningMembersLine == null)
			{
				return false;
			}

			var membersString = runningMembersLine.Substring(RunningMemKey.Length);
			// Same splitting as TryParseMemeberKey: quotes and any NUL stay in the pieces.
			runningMem = membersString.Split(',');

			if (runningMem != null && runningMem.Count() > 0)
			{
				return true;
			}

			return false;
		}

		public static bool TryParseMeasKey(string[] lines, out string measName)
		{
			measName = string.Empty;
			var measLine = lines.FirstOrDefault(i => i.StartsWith(MeasKey));

			if (measLine == null)
			{
				return false;
			}

			measName = measLine.Substring(MeasKey.Length);
			measName = ParseForEndChar(measName);
			// Quotes are removed before the blank check, so a line holding only "\"\"" returns
			// false.
			measName = measName.Replace("\"", "");
			if (string.IsNullOrWhiteSpace(measName))
			{
				return false;
			}

			return true;
		}
		public static bool TryParseAvgKey(string[] lines, out SAPI_AVERAGE avgVal)
		{
			avgVal = 0;

			var avgLine = lines.FirstOrDefault(i => i.StartsWith(AvgKey));
			if (avgLine == null)
			{
				return false;
			}

			var avgString = avgLine.Substring(AvgKey.Length);
			avgString = ParseForEndChar(avgString);
			// Accepts an enum name or numeric text; on failure avgVal is reset to 0.
			if (string.IsNullOrWhiteSpace(avgString) || !Enum.TryParse(avgString, out avgVal))
			{
				return false;
			}
			return true;
		}

		public static bool TryParseDelayKey(string[] lines, out float delay)
		{
			delay = 0.0f;
			var delayLine = lines.FirstOrDefault(i => i.StartsWith(DelayKey));
			if (delayLine == null)
			{
				return false;
			}

			var delayString = delayLine.Substring(DelayKey.Length);
			delayString = ParseForEndChar(delayString);
			// The invariant culture makes "Delay:1.5" parse as 1.5 whatever the machine's locale.
			if (!string.IsNullOrWhiteSpace(delayString) && float.TryParse(delayString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out delay))
			{
				return true;
			}

			return false;
		}

		public static bool TryParseGainKey(string[] lines, out float gain)
		{
			gain = 0.0f;
			var gainLine = lines.FirstOrDefault(i => i.StartsWith(GainKey));

			if (gainLine == null)
			{
				return false;
			}
			var gainString = gainLine.Substring(GainKey.Length);
			gainString = ParseForEndChar(gainString);

			// Parsed like the delay, so "Gain:-3.5" gives -3.5 on any locale.
			if (string.IsNullOrWhiteSpace(gainString) || !float.TryParse(gainString, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out gain))
			{
				return false;
			}

			return true;
		}

		#endregion
	}
}
