/*
 * Parses time-code strings into hour, minute, second and frame bytes and formats them back.
 * TryParse first tries the clock form H:M:S.F. If that fails, it scans for number-and-unit pairs
 * such as "10s" or "150f". Both paths store values through TrySetParsedByte, which rejects minutes
 * or seconds of 60 or more. fps is never set by parsing and appears only in ToString.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace Foundation
{
    /// <summary>
    ///Time codes can be given in two formats
    ///1: 00:00:00.00 (HH:MM:SS.FF)
    ///2: 15s -or- 150f (variations are: 150S, 150Frames, 150 Frames etc)
    ///
    ///In an rare scenario, a time code string may hold both formats
    ///Example "1h 2m 10s 23f", In these cases, we will populate all parameters
    /// </summary>
    public class TimeCode
    {
        /// <summary>
        /// Unit keys shared by both parsers; the complex parser lowercases its unit letter so it
        /// can match these.
        /// </summary>
        private const string HOUR_KEYWORD = "h";
        private const string MINUTE_KEYWORD = "m";
        private const string SECOND_KEYWORD = "s";
        private const string FRAME_KEYWORD = "f";

        #region PublicParameters

        public byte hour;
        public byte minute;
        public byte second;
        public byte frame;
        /// <summary>
        /// Left at zero by TryParse; callers must set it themselves.
        /// </summary>
        public byte fps;

        #endregion

        public override string ToString()
        {
            // Example: 1:2:3.4 at 25 fps prints "01:02:03.04@25"; values over 99 widen beyond two
            // digits.
            return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D2}@{4:G}", hour, minute, second, frame, fps);
        }

        /// <summary>
        /// Only last two decimal places display
        /// </summary>
        public string ToTimeString()
        {
            return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D2}", hour, minute, second, frame);
        }

        public static bool TryParse(string stringToParse, out TimeCode value)
        {
            // A string can match the clock pattern but hold other than four numbers, and then
            // falls through. Example: "1:2:3.4 5s" has five numbers, so only the complex parser's
            // "5s" sets a value.
            if (TryClockTimeParse(stringToParse, out value))
                return true;
            if (TryParseComplexString(stringToParse, out value))
                return true;
            return false;
        }

        private static bool TryClockTimeParse(string stringToParse, out TimeCode value)
        {
            // IsMatch finds the pattern anywhere in the string, so surrounding text is allowed;
            // the numbers are then read separately.
            string regexPattern = @"[\d]+:[\d]+:[\d]+\.[\d]+";
            Regex expression = new Regex(regexPattern);

            if (expression.IsMatch(stringToParse))
            {
                string findNumbers = "(?<Value>\\d+)";
                Regex expression2 = new Regex(findNumbers);
                MatchCollection matches = expression2.Matches(stringToParse);
                // Requires exactly four digit runs in the whole string, taken in order as hour,
                // minute, second, frame.
                if (matches.Count == 4)
                {
                    var tc = new TimeCode();
                    for (int i = 0; i < 4; i++)
                    {
                        Match m = matches[i];
                        string unit = m.Groups["Value"].ToString();
                        byte parsedValue;
                        // A run above 255 does not fit a byte and fails the whole parse, e.g.
                        // "300:00:00.00".
                        if (!byte.TryParse(unit, out parsedValue))
                        {
                            value = null;
                            return false;
                        }
                        string key = string.Empty;
                        switch (i)
                        {
                            case 0:
                                key = HOUR_KEYWORD;
                                break;
                            case 1:
                                key = MINUTE_KEYWORD;
                                break;
                            case 2:
                                key = SECOND_KEYWORD;
                                break;
                            case 3:
                                key = FRAME_KEYWORD;
                                break;
                        }
                        // Example: "01:75:00.00" fails here because 75 minutes is 60 or more.
                        if (!TrySetParsedByte(ref tc, parsedValue, key))
                        {
                            value = null;
                            return false;
                        }

                    }
                    value = tc;
                    return true;
                }
            }
            value = null;
            return false;
        }

        private static bool TryParseComplexString(string stringToParse, out TimeCode value)
        {
            // Each match is a digit run followed directly by one unit letter and an optional
            // space, colon or dot; other text is skipped. Example: "1h 2m 10s 23f" sets all four
            // fields, and "150Frames" matches "150F", setting frame to 150.
            string pattern = "(?<Value>[\\d]+)(?<Unit>[hHmMsSfF])(?:[ :\\.])?";
            Regex exp = new Regex(pattern);
            MatchCollection matches = exp.Matches(stringToParse);
            // Any single failing match makes the whole parse return false with null, even if
            // earlier matches were applied.
            if (matches.Count > 0)
            {
                TimeCode tc = new TimeCode();
                foreach (Match m in matches)
                {
                    string unit = m.Groups["Value"].ToString();
                    byte parsedValue;
                    if (!byte.TryParse(unit, out parsedValue))
                    {
                        value = null;
                        return false;
                    }
                    // Lowercasing lets H, M, S and F reach the same keys. A unit repeated in the
                    // string overwrites the earlier value, e.g. "5s 7s" gives second 7.
                    string key = m.Groups["Unit"].ToString().ToLower();
                    if (!TrySetParsedByte(ref tc, parsedValue, key))
                    {
                        value = null;
                        return false;
                    }
                }

                value = tc;
                return true;
            }
            value = null;
            return false;
        }

        private static bool TrySetParsedByte(ref TimeCode timeCode, byte value, string unitKeyword)
        {
            switch (unitKeyword)
            {
                // Hours take any byte value, 0 to 255.
                case HOUR_KEYWORD:
                    timeCode.hour = value;
                    break;
                case MINUTE_KEYWORD:
                    {
                        // Minutes and seconds must be 0 to 59; frames are not checked against fps.
                        if (value >= 60)
                            return false;
                        timeCode.minute = value;
                    }
                    break;
                case SECOND_KEYWORD:
                    {
                        if (value >= 60)
                            return false;
                        timeCode.second = value;
                    }
                    break;
                case FRAME_KEYWORD:
                    {
                        timeCode.frame = value;
                        break;
                    }
                // An unknown key fails the parse; the clock parser only ever passes one of the
                // four keys.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Only checks hour/min/sec/frame, does not check FPS or raw timeCode
        /// </summary>
        public bool TimeEquals(TimeCode other)
        {
            if (other == null)
                return false;
            // Example: 10:00:00.00 at 25 fps and at 30 fps compare equal.
            return hour == other.hour && minute == other.minute && second == other.second && frame == other.frame;
        }
    }
}
