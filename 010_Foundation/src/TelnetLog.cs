/*
 * Fans log messages out to every registered ConcurrentQueue, filtered by a category bitmask, and
 * counts assertions. RegisterLog turns logging on, and RegisterCategories and UnRegisterCategories
 * set which bits pass. Log stamps each accepted message once, enqueues that same object in each
 * queue, and trims each queue to its cap. Assert and Fail send failures to the TestingAssert
 * category with a stack trace. All state is static, and registration, category changes and Log
 * lock on the queue list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    ///<summary>
    /// More flexible version of TelnetLog. 
    /// Static class -setup by the main window.
    /// !NOTE! In general we should always check for the existence
    /// of a log before sending a message because parsing the message 
    /// could tie up the UI.
    ///</summary>
    public class TelnetLog
    {
        /// <summary>
        /// Once an enqueue takes a queue to 501 items, Log removes the oldest one, bringing it back
        /// to 500.
        /// </summary>
        private const int MAX_LOG = 500;

        #region MemberVariables

        //  This is a list of other Logs that get the logged message.
        static List<ConcurrentQueue<TelnetMessage>> _externalLog;
        /// <summary>
        /// True while at least one queue is registered; set by RegisterLog and cleared when the
        /// last queue is unregistered.
        /// </summary>
        static bool _enabled;
        /// <summary>
        /// Bitmask of logged categories; a message passes when its category shares any bit with it.
        /// </summary>
        static ulong _currentlyLoggedCategories;
        /// <summary>
        /// Incremented by every Assert and Fail call; a failing Assert also calls Fail, so it adds
        /// two.
        /// </summary>
        public static volatile uint _assertCounter;
        #endregion

        #region InitializationAndClearing
        static TelnetLog()
        {
            _externalLog = new List<ConcurrentQueue<TelnetMessage>>();
            _enabled = false;
            _assertCounter = 0;
            _currentlyLoggedCategories = 0;
        }

        #endregion

        #region ControlOfTheLogger
        public static bool Enabled { get { return _enabled; } }

        /// <summary>
        /// Returns true if the log is enabled and the specified category is
        /// active
        /// </summary>
        public static bool Logging(TelnetLogCategory category)
        {
            if (_enabled == false) return false;
            // Example: with mask 0b0110, a category of 0b0100 passes and 0b1000 does not; a
            // combined category passes if any one of its bits is set.
            return ((ulong)category & _currentlyLoggedCategories) != 0;
        }

        /// <summary>
        /// Logs a message for the desired category. The the log is not enabled, or the
        /// category is not selected, this will do nothing. The user should NOT check to see
        /// if the log is enabled or whether the given category is enabled before logging the
        /// message -that would cause the message to be parsed twice and is unnecessary.
        /// </summary>
        public static void Log(TelnetLogCategory category, string message)
        {
            // The TelnetMessage and its timestamp are built only after both checks pass, so
            // disabled logging costs only field reads.
            if (_enabled == true && Logging(category))
            {
                TelnetMessage tempMessage = new TelnetMessage(category, message, DateTime.Now);
                // Locking the list stops registration from changing it during the loop; every
                // queue receives the same message object.
                lock (_externalLog)
                {
                    foreach (ConcurrentQueue<TelnetMessage> queue in _externalLog)
                    {
                        queue.Enqueue(tempMessage);
                        if (queue.Count > MAX_LOG)
                        {
                            TelnetMessage temp;
                            // The result is ignored: if a reader emptied the queue in the
                            // meantime, nothing is removed.
                            queue.TryDequeue(out temp);
                        }
                    }
                }
            }
        }
        #endregion

        #region AssertionLogging
        public static void Assert(bool condition)
        {
            Assert(condition, string.Empty);
        }
        /// <summary>
        /// string.Format runs only when the condition fails, so passing asserts do no formatting.
        /// </summary>
        public static void Assert(bool condition, string detailMessageFormat, params object[] args)
        {
            _assertCounter += 1;
            if (condition == false)
                Fail(detailMessageFormat, args);
        }

        public static void Assert(bool condition, string detailMessage)
        {
            _assertCounter += 1;
            if (condition == false)
                Fail(detailMessage);
        }

        public static void Fail(string detailMessageFormat, params object[] args)
        {
            string result = string.Empty;
            try {
                // A bad format string or argument mismatch throws here; it is reported to
                // ExceptionTracker and replaced by a text describing it, so the failure is still
                // logged.
                result = string.Format(detailMessageFormat, args);
            } catch (Exception ex) {
                ExceptionTracker.Send(ex,
                    new List<String>{ "Telnet Log Exception" });
                result = "There was an exception while trying to parse the telnet message: "+ex.Message;
            }
            Fail(result);
        }

        /// <summary>
        /// The call is counted even when logging is disabled; the prefix and stack trace are added
        /// only when enabled, and Log still filters on the TestingAssert category.
        /// </summary>
        public static void Fail(string detailMessage = null)
        {
            _assertCounter += 1;
            if (detailMessage == null)
            {
                detailMessage = string.Empty;
            }
            if (_enabled == true)
            {
                // Stacktrace doesn't seem to contain the line that called the actual Assert/Fail
                detailMessage += "\n\rSTACKTRACE\n\r" + Environment.StackTrace;
                // Example: Fail("x") logs "ASSERTION FAILURE: x", then the STACKTRACE marker and
                // the current stack.
                detailMessage = "ASSERTION FAILURE: " + detailMessage;
                Log(TelnetLogCategory.TestingAssert, detailMessage);
            }
        }
        #endregion

        #region RegisterForLog
        /// <summary>
        /// Registering any queue enables logging, but nothing passes until a category is
        /// registered. The queue object itself is stored, so later Log calls write into the
        /// caller's queue.
        /// </summary>
        public static void RegisterLog(ref ConcurrentQueue<TelnetMessage> lst)
        {
            lock (_externalLog)
            {
                _externalLog.Add(lst);
                _enabled = true;
            }
        }

        /// <summary>
        /// Removal is by reference. When the last queue goes, logging is disabled and the mask is
        /// reset, so a later RegisterLog starts with no categories.
        /// </summary>
        public static void UnregisterLog(ref ConcurrentQueue<TelnetMessage> lst)
        {
            lock (_externalLog)
            {
                _externalLog.Remove(lst);
                if (_externalLog.Count == 0)
                {
                    _enabled = false;
                    _currentlyLoggedCategories = (UInt64)TelnetLogCategory.None;
                }

            }
        }
        #endregion

        #region ControllingCategories
        /// <summary>
        /// None is ignored and All sets every bit; other values are OR-ed in, so repeated calls
        /// accumulate.
        /// </summary>
        public static void RegisterCategories(TelnetLogCategory newCategories)
        {
            lock (_externalLog)
            {
                if (newCategories == TelnetLogCategory.None) return;
                if (newCategories == TelnetLogCategory.All)
                {
                    _currentlyLoggedCategories = UInt64.MaxValue;
                    return;
                }
                _currentlyLoggedCategories |= (UInt64)newCategories;
            }
        }

        /// <summary>
        /// All clears the mask; other values clear only their own bits. Example: removing 0b0010
        /// from 0b0110 leaves 0b0100.
        /// </summary>
        public static void UnRegisterCategories(TelnetLogCategory stopCategories)
        {
            lock (_externalLog)
            {
                if (stopCategories == TelnetLogCategory.None) return;
                if (stopCategories == TelnetLogCategory.All)
                {
                    _currentlyLoggedCategories = (UInt64)TelnetLogCategory.None;
                    return;
                }
                _currentlyLoggedCategories &= ~((UInt64)stopCategories);
            }
        }
        #endregion


        /// <summary>
        /// Returns each defined enum member other than None whose bits are all present in the
        /// argument. This includes defined combined members as well as single bits. None and All
        /// are returned as themselves.
        /// </summary>
        public static HashSet<TelnetLogCategory> GetSeparatedCategories(TelnetLogCategory categoryToSplit)
        {
            HashSet<TelnetLogCategory> result = new HashSet<TelnetLogCategory>();
            if (categoryToSplit == TelnetLogCategory.None)
            {
                result.Add(TelnetLogCategory.None);
            }
            else if (categoryToSplit == TelnetLogCategory.All)
            {
                result.Add(TelnetLogCategory.All);
            }
            else
            {
                foreach (TelnetLogCategory category in Enum.GetValues(typeof(TelnetLogCategory)))
                {
                    if (category != TelnetLogCategory.None &&
                        (category & categoryToSplit) == category)
                    {
                        result.Add(category);
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Log entry that is read-only from outside. The time is formatted once, at construction.
    /// Example: 9:05:03.007 with text "hi" gives "&lt;9:05:03.007&gt; hi", with the hour unpadded.
    /// </summary>
    public class TelnetMessage
    {
        public TelnetMessage(TelnetLogCategory category, string message, DateTime timeStamp)
        {
            Category = category;
            TimeStampedMessage = string.Format("<{0}:{1:D2}:{2:D2}.{3:D3}> {4}",
                                timeStamp.Hour,
                                timeStamp.Minute,
                                timeStamp.Second,
                                timeStamp.Millisecond,
                                message);
        }
        public TelnetLogCategory Category { get; private set; }
        public string TimeStampedMessage { get; private set; }
    }
}
