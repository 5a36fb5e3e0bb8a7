using System;
using System.Collections.Generic;
using System.Globalization;
using Foundation.Interfaces;

namespace NetworkUtils
{
    /// <summary>
    /// Reads the event-log definitions: one record a line, fields split by tabs, blank lines and
    /// lines starting with '#' skipped.
    ///   Class  id  name
    ///   Type   id  name
    ///   Event  id(hex, as in the device's log)  type  class  name  description  help
    /// A later line with the same id replaces the earlier one.
    /// </summary>
    public class BSSEventLogDefReader : IBSSEventLogDefReader
    {
        readonly Dictionary<int, string> _eventClasses = new Dictionary<int, string>();
        readonly Dictionary<int, string> _eventTypes = new Dictionary<int, string>();
        readonly Dictionary<int, IBSSEventTemplateRow> _eventTemplates = new Dictionary<int, IBSSEventTemplateRow>();

        public Dictionary<int, string> EventClasses { get { return _eventClasses; } }
        public Dictionary<int, string> EventTypes { get { return _eventTypes; } }
        public Dictionary<int, IBSSEventTemplateRow> EventTemplates { get { return _eventTemplates; } }

        public void ReadDefinitions(string[] lines)
        {
            _eventClasses.Clear();
            _eventTypes.Clear();
            _eventTemplates.Clear();
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split('\t');
                string kind = fields[0].Trim();
                if (kind.Equals("Class", StringComparison.OrdinalIgnoreCase) && fields.Length >= 3)
                {
                    _eventClasses[ParseInt(fields[1], NumberStyles.Integer, i)] = fields[2].Trim();
                }
                else if (kind.Equals("Type", StringComparison.OrdinalIgnoreCase) && fields.Length >= 3)
                {
                    _eventTypes[ParseInt(fields[1], NumberStyles.Integer, i)] = fields[2].Trim();
                }
                else if (kind.Equals("Event", StringComparison.OrdinalIgnoreCase) && fields.Length >= 5)
                {
                    var row = new RALRAREXEventTemplateRow
                    {
                        ID = ParseInt(fields[1], NumberStyles.HexNumber, i),
                        Type = ParseInt(fields[2], NumberStyles.Integer, i),
                        Class = ParseInt(fields[3], NumberStyles.Integer, i),
                        Name = fields[4].Trim(),
                        Description = fields.Length > 5 ? fields[5].Trim() : String.Empty,
                        HelpString = fields.Length > 6 ? fields[6].Trim() : String.Empty
                    };
                    _eventTemplates[row.ID] = row;
                }
                else
                {
                    throw new FormatException(String.Format("Event-log definitions, line {0}: unknown or short record", i + 1));
                }
            }
        }

        static int ParseInt(string field, NumberStyles style, int lineIndex)
        {
            int value;
            if (!Int32.TryParse(field.Trim(), style, CultureInfo.InvariantCulture, out value))
            {
                throw new FormatException(String.Format("Event-log definitions, line {0}: '{1}' is not a number", lineIndex + 1, field));
            }
            return value;
        }
    }
}
