/*
 * Forwards log entries to TeltaNexLog, first turning the public LogType, LogCategory and
 * LogPriority values into the logType, logCategory and logPriority enums by member name. When that
 * conversion or the forwarded call throws, the method writes a fallback entry instead. That entry
 * is a Warning in the Application category at Medium priority, stamped with the current time, and
 * keeps only the node, name and detail. Exceptions from the fallback are handed to
 * ExceptionTracker.Send rather than rethrown.
 */
using Foundation;
using Foundation.Interfaces;
using System;

namespace EventLog
{
    public class LogEvents : ILogEvents
    {
        /// <summary>
        /// Log screens will call this method from their LogUserAction functions.
        /// </summary>
        public void Log(ushort node, LogType type, LogCategory cat, LogPriority pri, DateTime dt, string eventName, string eventDetail)
        {
            // The overload without an event ID passes 0 as the ID.
            Log(node, 0, type, cat, pri, dt, eventName, eventDetail);
        }

        public void Log(ushort node, int eventID, LogType type, LogCategory cat, LogPriority pri, DateTime dt, string eventName, string eventDetail)
        {
            try
            {
                // Enum.Parse matches by member name, not numeric value. A name with no counterpart
                // in the target enum throws ArgumentException and lands in the fallback below.
                logType lgType = (logType)Enum.Parse(typeof(logType), type.ToString());
                logCategory lgCat = (logCategory)Enum.Parse(typeof(logCategory), cat.ToString());
                logPriority lgPri = (logPriority)Enum.Parse(typeof(logPriority), pri.ToString());

                TeltaNexLog.Log(node, eventID, lgType, lgCat, lgPri, dt, eventName, eventDetail);
            }
            catch (Exception)
            {
                try
                {
                    // The fallback drops eventID and replaces the caller's timestamp with
                    // DateTime.Now.
                    TeltaNexLog.Log(node, logType.Warning, logCategory.Application, logPriority.Medium, DateTime.Now, eventName, eventDetail);
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                }
            }
        }

        public void Log(ushort node, int eventID, LogType type, LogCategory cat, LogPriority pri, DateTime dt, string eventName, string eventDetail,
            int deviceEventCategoryID, string groupName)
        {
            try
            {
                logType lgType = (logType)Enum.Parse(typeof(logType), type.ToString());
                logCategory lgCat = (logCategory)Enum.Parse(typeof(logCategory), cat.ToString());
                logPriority lgPri = (logPriority)Enum.Parse(typeof(logPriority), pri.ToString());

                // Same mapping as above, also forwarding deviceEventCategoryID and groupName.
                TeltaNexLog.Log(node, eventID, lgType, lgCat, lgPri, dt, eventName, eventDetail, deviceEventCategoryID, groupName);
            }
            catch (Exception)
            {
                try
                {
                    // The fallback loses deviceEventCategoryID and groupName along with eventID
                    // and the original time.
                    TeltaNexLog.Log(node, logType.Warning, logCategory.Application, logPriority.Medium, DateTime.Now, eventName, eventDetail);
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                }
            }
        }
    }
}
