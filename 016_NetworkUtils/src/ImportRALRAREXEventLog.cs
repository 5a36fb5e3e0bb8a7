/*
 * Turns an XML event log stream into event log rows, filling each row's name, description and help
 * text from the definitions reader passed to the constructor. Import finds the Events element
 * under the root and reads each E child whose ID attribute parses as hexadecimal. It looks up a
 * matching template or builds one holding only the ID. The class, type, message and date/time
 * attributes go through helpers that return -1, an empty string or the current time instead of
 * throwing. Rows without a usable ID are skipped, and an input with no Events element yields an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Foundation.Interfaces;

namespace NetworkUtils
{
    public class ImportRALRAREXEventLog : IImportRALRAREXEventLog
    {
        #region "Constructor"
        /// <summary>
        /// The definitions reader is required; a null one throws at construction.
        /// </summary>
        public ImportRALRAREXEventLog(IBSSEventLogDefReader logDefs)
        {
            if(logDefs == null)
            {
                throw new ArgumentNullException("ImportRALRAREXEventLog constructor");
            }
            this._logDefs = logDefs;
        }
        #endregion
        #region "Member Variables"
        private IBSSEventLogDefReader _logDefs;

        #endregion
        #region "Public Methods"
        public IEnumerable<IBSSEventLogRow> Import(Stream sr)
        {
            List<IBSSEventLogRow> rows = new List<IBSSEventLogRow>();
            // Setting XmlResolver to null stops external DTDs and entities from being fetched.
            // Malformed XML throws out of Import uncaught.
            XElement xroot = XElement.Load(new XmlTextReader(sr) { XmlResolver = null });
            XElement xe = xroot.Element("Events");
            if (xe == null)
            {
                return rows;
            }

            foreach (XElement row in xe.Elements("E"))
            {
                XAttribute xa = row.Attribute("ID");
                int id;
                // The ID is hexadecimal, so "1A" becomes 26; a missing or non-hex ID drops the
                // whole row.
                if(xa != null && Int32.TryParse(xa.Value, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out id))
                {
                    IBSSEventTemplateRow eventTemplateRow;
                    if(!_logDefs.EventTemplates.TryGetValue(id, out eventTemplateRow))
                    {
                        // Unknown IDs still produce a row, but only the ID comes from this
                        // placeholder template.
                        eventTemplateRow = new RALRAREXEventTemplateRow() { ID = id };
                    }

                    // Read once into cls because it is used both for Class and for the class-name
                    // lookup.
                    int cls = SafeGetAttributeInt(row, "C");
                    IBSSEventLogRow evlr = new RALRAREXEventLogRow()
                    {
                        ID = eventTemplateRow.ID,
                        Class = cls,
                        Type = SafeGetAttributeInt(row, "P"),
                        Name = eventTemplateRow.Name,
                        Description = eventTemplateRow.Description,
                        HelpString = eventTemplateRow.HelpString,
                        Message = SafeGetAttributeString(row, "I"),
                        Timestamp = SafeGetAttributeDateTime(row, "D", "T"),
                        ClassString = SafeGetClassString(cls)
                    };
                    rows.Add(evlr);
                }
            }
            return rows;
        }
        
        /// <summary>
        /// Joins the date and time attributes and parses them with en-US rules. If either attribute
        /// is missing, the time lacks exactly three colon-separated parts, or parsing fails, the
        /// current time is returned.
        /// </summary>
        private DateTime SafeGetAttributeDateTime(XElement row, string dateAttr, string timeAttr)
        {
            XAttribute xadate = row.Attribute(dateAttr);
            XAttribute xatime = row.Attribute(timeAttr);

            if (xadate != null && xatime != null)
            {
                string strDate = xadate.Value;
                string strTime = xatime.Value;

                var timeparts = strTime.Split(':');
                if (timeparts.Length == 3)
                {
                    var strFixedTime = FixInvalidTimeStamp(timeparts);
                    DateTime datetime;
                    if (DateTime.TryParse(strDate + " " + strFixedTime, CultureInfo.CreateSpecificCulture("en-US"),
                        DateTimeStyles.AssumeLocal, out datetime))
                    {
                        return datetime.ToLocalTime();
                    }
                }
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Pads each part to two digits, and any non-numeric part becomes 0: "7:5:x" becomes
        /// "07:05:00". Out-of-range values such as 61 stay as they are, so the parse fails and the
        /// caller falls back.
        /// </summary>
        private static string FixInvalidTimeStamp(string[] timeparts)
        {
            int hour, minute, second;
            Int32.TryParse(timeparts[0], out hour);
            Int32.TryParse(timeparts[1], out minute);
            Int32.TryParse(timeparts[2], out second);
            string strFixedTime = String.Format("{0:D2}:{1:D2}:{2:D2}", hour, minute, second);
            return strFixedTime;
        }

        /// <summary>
        /// Never returns null: a missing or empty attribute gives an empty string.
        /// </summary>
        private string SafeGetAttributeString(XElement row, string p)
        {
            string strValue = null;
            XAttribute xa = row.Attribute(p);
            if(xa != null)
            {
                strValue = xa.Value;
            }
            if(!String.IsNullOrEmpty(strValue))
            {
                return strValue;
            }
            return String.Empty;
        }

        /// <summary>
        /// Parses decimal text; a missing or unparseable attribute gives -1.
        /// </summary>
        private int SafeGetAttributeInt(XElement row, string p)
        {
            XAttribute xa = row.Attribute(p);
            if (xa != null)
            {
                string strValue = xa.Value;
                int val;
                if(Int32.TryParse(strValue, out val))
                {
                    return val;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns an empty string when the id, including -1, has no entry in EventClasses.
        /// </summary>
        private string SafeGetClassString(int clsid)
        {
            string strClass;
            if(_logDefs.EventClasses.TryGetValue(clsid, out strClass))
            {
                return strClass;
            }
            return String.Empty;
        }
        #endregion
    }
}
