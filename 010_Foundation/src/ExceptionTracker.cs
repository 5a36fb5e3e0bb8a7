/*
 * Writes every tracked exception to the local telnet log and, when sending is enabled, queues it
 * for a crash-reporting client. Queue starts a one-second timer on the first enqueue. SendTimer
 * drains the queue only after its size has stayed the same for a whole tick, and folds consecutive
 * equal entries into one report carrying a count. Dispatch adds handle and memory figures to each
 * report. All state is static: the queue is locked on every access, and the preferences, internet
 * check and version check are each computed once and then cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Caliburn.Micro;
using Foundation.Interfaces;
using Mindscape.Raygun4Net;

namespace Foundation
{
    public class ExceptionTracker
    {
        /// <summary>
        /// Shared client; Dispatch uses it for background sends and SendUE for immediate sends.
        /// </summary>
        private static RaygunClient _client = new RaygunClient("YOUR_RAYGUN_API_KEY");

        private static Timer _timer = null;
        /// <summary>
        /// Pending reports; every access happens under lock(_queue), because Send callers and the
        /// timer thread touch it concurrently.
        /// </summary>
        private static Queue<ExceptionData> _queue = new Queue<ExceptionData>();
        private static bool _checkedForInternet = false;
        private static bool _hasInternet = false;
        private static bool _checkVersion = false;
        private static bool _validVersion = false;
        /// <summary>
        /// Queue size at the end of the previous timer tick; SendTimer drains only when the current
        /// size matches it.
        /// </summary>
        private static int _lastCount = 0;
        /// <summary>
        /// Taken with TryEnter, so a tick that overlaps a still-running one returns at once instead
        /// of blocking.
        /// </summary>
        private static object _timerLock = new object();
        private static IPreferences _preferences;

        public class ExceptionData
        {
            public Exception _ex;
            public List<string> _tags;

            /// <summary>
            /// Two entries are equal when their messages match and their tags are either both null
            /// or equal lists in the same order; a null tag list never equals a non-null one.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as ExceptionData;
                if (other != null)
                {
                    if (other._ex.Message == this._ex.Message)
                    {
                        if (_tags != null)
                        {
                            if (other._tags != null)
                            {
                                if (other._tags.Count != this._tags.Count)
                                    return false;
                                for (int i = 0; i < other._tags.Count; i++)
                                {
                                    if (other._tags[i] != this._tags[i])
                                        return false;
                                }
                                return true;
                            }
                        }
                        else if (other._tags == null)
                        {
                            return true;
                        }
                    }
                }
                
                return false;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        /// <summary>
        /// False when no preferences could be resolved; otherwise mirrors the AllowCrashReporting
        /// setting.
        /// </summary>
        private static bool UserConsented
        {
            get
            {
                var prefs = GetPreferences();
                if (prefs == null)
                    return false;
                return prefs.AllowCrashReporting;
            }
        }
        private static IPreferences GetPreferences()
        {

            // Resolved lazily from the IoC container. A failed resolve is swallowed and leaves the
            // field null, so the next call tries again.
            if (_preferences == null)
            {
                try
                {
                    _preferences = IoC.Get<IPMPreferences>();
                }
                catch { }
            }
            return _preferences;
        }

        [DllImport("User32.dll")]
        private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

        /// <summary>
        /// Treats a successful DNS lookup of the reporting service's host as proof of connectivity;
        /// any failure returns false.
        /// </summary>
        private static bool CheckInternetConnection()
        {
            try
            {
                System.Net.Dns.GetHostEntry("raygun.io");
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool HasInternetConnection
        {
            get
            {
                // The lookup runs only once; later reads return the cached result.
                if (!_checkedForInternet)
                {
                    _hasInternet = CheckInternetConnection();
                    _checkedForInternet = true;
                }
                return _hasInternet;
            }
        }

        private static FtpWebRequest CreateFtpWebRequest(string ftpDirectoryPath, string userName, string password, bool keepAlive = false)
        {
            //Create an FtpWebRequest
            FtpWebRequest ftpWebRequest = (FtpWebRequest)WebRequest.Create(new Uri(ftpDirectoryPath));

            //Set proxy to null. Under current configuration if this option is not set then the proxy that is used will get an html response from the web content gateway (firewall monitoring system)
            ftpWebRequest.Proxy = null;

            // Uses passive, binary transfers; keep-alive stays off unless the caller asks for it.
            ftpWebRequest.UsePassive = true;
            ftpWebRequest.UseBinary = true;
            ftpWebRequest.KeepAlive = keepAlive;

            ftpWebRequest.Credentials = new NetworkCredential(userName, password);
            return ftpWebRequest;
        }

        private static System.IO.StreamReader DownloadFile(string userName, string password, string ftpSourceFilePath)
        {
            FtpWebRequest ftpWebRequest = CreateFtpWebRequest(ftpSourceFilePath, userName, password, true);
            ftpWebRequest.Method = WebRequestMethods.Ftp.DownloadFile;

            // The caller owns the returned reader and must close it, which also releases the
            // response stream.
            return new System.IO.StreamReader(ftpWebRequest.GetResponse().GetResponseStream());
        }

        private static bool ValidVersion
        {
            get
            {
                if (!_checkVersion)
                {
                    Version appVersion = new Version(System.Windows.Forms.Application.ProductVersion);

                    // Marked as checked before the download, so a failed or throwing check is not
                    // retried and leaves the result false.
                    _checkVersion = true;
                    System.IO.StreamReader reader = null;
                    try
                    {
                        reader = DownloadFile("FTP_USER", "FTP_PASSWORD", "ftp://ftp.vendor.example/ExceptionTracker/PMVersions.txt");
                        if (reader != null)
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                // Each line must parse as a Version. A malformed line throws, the
                                // exception is swallowed below, and the result stays false unless
                                // a match came earlier.
                                Version readVersion = new Version(line);
                                if (readVersion == appVersion)
                                {
                                    _validVersion = true;
                                    break;
                                }
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        if (reader != null)
                            reader.Close();
                    }
                }
                return _validVersion;
            }
        }

        /// <summary>
        /// Determines if the configuration is valid for sending.
        /// </summary>
        private static bool CanSend
        {
            get
            {
                // Gates every remote send in Send and SendUE; while this is false, those methods
                // stop after the local log.
                return false;
            }
        }
        private static void Dispatch(ExceptionData ex, int count)
        {
            // A fresh dictionary is built on each call, so adding the count key cannot collide.
            var customData = GetCustomData();
            customData.Add("count", count.ToString());
            _client.SendInBackground(ex._ex, ex._tags, customData);
        }

        private static void SendTimer(Object stateInfo)
        {
            if (Monitor.TryEnter(_timerLock))
            {
                try
                {
                    // Drains only when the queue is non-empty and its size has not changed since
                    // the last tick, meaning no new reports arrived for about a second. Example: a
                    // tick sees 3 entries with _lastCount 0 and only records 3; the next tick sees
                    // 3 again and drains.
                    if (_queue.Count == _lastCount && _queue.Count > 0)
                    {
                        int count = 0;
                        ExceptionData last = null;
                        int size = 0;
                        do
                        {
                            ExceptionData ex;
                            lock (_queue)
                            {
                                ex = _queue.Dequeue();
                                size = _queue.Count;
                            }

                            // Counts the entries equal to the first one dequeued; each comparison
                            // is against that first entry, not the one before it.
                            if (last == null || ex.Equals(last))
                            {
                                count++;
                                if (last == null)
                                    last = ex;
                            }
                            else
                            {
                                lock (_queue)
                                {
                                    // A different entry goes back at the tail and ends the batch.
                                    // Example: from the queue A, A, B, A is sent with count 2 and
                                    // B stays queued with _lastCount set to 1, so the next tick
                                    // sends B with count 1.
                                    _queue.Enqueue(ex);
                                    break;
                                }
                            }
                        } while (size > 0);
                        if (last != null)
                            Dispatch(last, count);
                    }
                    // Recorded after draining, so the remaining entries must stay unchanged for
                    // one more tick before they are sent.
                    _lastCount = _queue.Count;
                }
                catch { }
                finally
                {
                    Monitor.Exit(_timerLock);
                }
            }
        }

        private static void Queue(Exception e, List<string> tags)
        {
            var data = new ExceptionData();
            data._ex = e;
            data._tags = tags;
            lock(_queue)
            {
                _queue.Enqueue(data);
                // Created inside the queue lock, so concurrent first calls start only one timer;
                // it first fires after one second and then every second.
                if (_timer == null)
                {
                    _timer = new Timer(SendTimer, null, 1000, 1000);
                }
            }
        }

        /// <summary>
        /// Gets GDI and User handles count,Creates a dictionary of custom data
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, string> GetCustomData()
        {
            Dictionary<string, string> customData = new Dictionary<string, string>();
            
            // Any failure here is swallowed, so the dictionary may hold only the entries added
            // before the failure.
            try
            {
                IntPtr currentProcHandle = System.Diagnostics.Process.GetCurrentProcess().Handle;
                // Return the count of USER handles for the process.
                int uiFlagsUser = 1;
                int userObjectCount = GetGuiResources(currentProcHandle, uiFlagsUser);

                customData.Add("userobjcount", userObjectCount.ToString());

                // clean the garbage collection
                GC.Collect();

                // Retrieves the number of bytes currently thought to be allocated.
                Int64 memory_used = GC.GetTotalMemory(true);

                customData.Add("memused", memory_used.ToString());
                
            }
            catch
            {
            }
            return customData;
        }

        public static void Send(Exception e)
        {
            Send(e, null);
        }

        public static void Send(Exception e, List<string> tags)
        {
            // Always log locally to TelnetLog.

            StringBuilder sb = new StringBuilder();
            sb.Append("EXCEPTION TRACKED: ");
            // A null message or stack trace is written as empty text.
            sb.Append(((e.Message != null) ? e.Message : string.Empty));
            sb.AppendLine();
            sb.AppendLine(((e.StackTrace != null) ? e.StackTrace : string.Empty));

            TelnetLog.Log(TelnetLogCategory.TestingException, sb.ToString());

            if (CanSend)
            {
                try
                {
                    Queue(e, tags);
                }
                catch
                {
                    // A failure while queueing clears the cached internet flag.
                    _hasInternet = false;
                }
            }
        }

        public static void SendUE(Exception e)
        {
            if (CanSend)
            {
                try 
                { 
                   // Sends synchronously with an UNHANDLED tag instead of queueing, so delivery
                   // does not wait for a later timer tick.
                   _client.Send(e, new List<string>() { "UNHANDLED" }); 
                }
                catch
                {
                    _hasInternet = false;
                }
            }
        }

        public static void SendCustom(string data)
        {
            // The wrapped exception is never thrown, so it has no stack trace and the logged stack
            // line is empty.
            var exception = new Exception(data);
            var tags = new List<string> { "CUSTOM" };
            Send(exception, tags);
        }
    }
}
