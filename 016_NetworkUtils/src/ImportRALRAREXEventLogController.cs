/*
 * Polls one node's event log over FTP on a timer, copies its entries into the application log and
 * schedules the next poll. Start schedules the first poll. TimerTick checks the log preferences
 * and a process-wide suspend counter; InitateEventLogDownload then attaches the downloader
 * handlers and begins an asynchronous download. The completion handler parses the downloaded file
 * on a background thread, logs each row, deletes the file and requeues. Requeueing uses
 * registry-configured success or failure intervals, or, when a throttle is attached, stops the
 * controller and returns it to the throttle's queue. Scheduling, download start and Dispose lock
 * on the instance.
 */
using System;
using System.Timers;
using Foundation.Interfaces;
using System.ComponentModel;
using System.IO;
using System.Net;
using Microsoft.Win32;
using System.Text;
using System.Threading;

namespace NetworkUtils
{
	public class ImportRALRAREXEventLogController : IImportRALRAREXEventLogController, IThrottleQueueItem
	{
		#region "Member Variables"
		/// <summary>
		/// Per-user registry key holding the poll intervals and FTP credentials; missing values are
		/// written back with their defaults.
		/// </summary>
		const string REG_KEY = @"HKEY_CURRENT_USER\Software\ValteZo\Audio Architect\ImportRALRAREXEventLog";
		const string REG_SUCCESS_INTERVAL_SECS = "SuccessIntervalSeconds";
		const string REG_FAILURE_INTERVAL_SECS = "FailureIntervalSeconds";
		const string REG_USERNAME = "FTPUsername";
		const string REG_PASSWORD = "FTPPassword";
		/// <summary>
		/// Static, so it is shared by every controller: one suspension pauses downloads for all
		/// nodes.
		/// </summary>
		static int _eventDownloadSuspendedCount = 0;

		protected IEventLogDownloader _eventLogDownloader = null;
		protected readonly ILogEvents _logEvents = null;
		protected readonly IFTPClientFactory _ftpClientFactory;
		protected readonly IImportRALRAREXEventLog _importRALRAREXEventLog;
		protected readonly IPAddress _ftpServer;
		protected readonly UInt16 _nodeID;
		protected int SUCCESS_DOWNLOAD_INTERVAL_SECS = 30;
		protected int FAILURE_DOWNLOAD_INTERVAL_SECS = 300;
		protected string FTP_USERNAME = String.Empty;
		protected string FTP_PASSWORD = String.Empty;
		/// <summary>
		/// Works as a counter, not a flag. Each true adds one and each false removes one, never
		/// going below zero. After two trues and one false the count is 1, so downloads stay
		/// suspended.
		/// </summary>
		protected bool EventDownloadSuspended
		{
			get
			{
				return _eventDownloadSuspendedCount > 0;
			}
			set
			{
				if (value)
				{
					_eventDownloadSuspendedCount++;
				}
				else
				{
					if (_eventDownloadSuspendedCount > 0)
					{
						_eventDownloadSuspendedCount--;
					}
				}
			}
		}
		#endregion
		#region "Universal Polling Variables"
		/// <summary>
		/// Recreated by every SetNextDownload call and disposed by KillTimer.
		/// </summary>
		private System.Timers.Timer _timer;
		/// <summary>
		/// Blocks a nested call on the same thread; the lock is re-entrant and does not prevent
		/// one.
		/// </summary>
		private bool _inTimerTick = false;
		/// <summary>
		/// Progress totals for the current download, cleared on every requeue.
		/// </summary>
		private ulong _trackingBytesTransferred = 0;
		private ulong _trackingBytesPerSecond = 0;
		private TimeSpan _trackingElapsedTime = TimeSpan.Zero;
		/// <summary>
		/// Time the controller was queued; SetNextDownload subtracts the time since then from the
		/// delay when a throttle is attached.
		/// </summary>
		private DateTime _enqueuedTimestamp = DateTime.MinValue;
		private ISynchronizeInvoke _sync = null;
		private ImportRALRAREXEventLogThrottle _throttle = null;
		/// <summary>
		/// Volatile because it is also read on the background parse thread in RequeueAfterSuccess.
		/// </summary>
		private volatile bool _stopRequested = false;
		#endregion

		#region "Properties"
		public ImportRALRAREXEventLogThrottle Throttle
		{
			get { return _throttle; }
			set { _throttle = value; }
		}

		public DateTime EnqueuedTimestamp
		{
			get { return _enqueuedTimestamp; }
			set { _enqueuedTimestamp = value; }
		}
		#endregion

		#region "Constructor"

		/// <summary>
		/// A node ID of 0 or 65535 is rejected along with null arguments, all with
		/// ArgumentNullException. Factory results are cast, so an object lacking the interface
		/// throws InvalidCastException.
		/// </summary>
		public ImportRALRAREXEventLogController(IFTPClientFactory ftpClientFactory, UInt16 nodeID, IPAddress ftpServer, ISynchronizeInvoke sync)
		{
			if (ftpClientFactory == null || ftpServer == null || nodeID == 0 || nodeID == UInt16.MaxValue ||
				sync == null)
			{
				throw new ArgumentNullException("ImportRALRAREXEventLogController constructor");
			}
			_ftpServer = ftpServer;
			_nodeID = nodeID;
			_ftpClientFactory = ftpClientFactory;
            _eventLogDownloader = (IEventLogDownloader)_ftpClientFactory.CreateEventLogDownloader();
			_logEvents = (ILogEvents)_ftpClientFactory.CreateLogEvents();
			_importRALRAREXEventLog = (IImportRALRAREXEventLog)_ftpClientFactory.CreateImportRALRAREXEventLog();

			_sync = sync;
			SUCCESS_DOWNLOAD_INTERVAL_SECS = GetRegVal(REG_SUCCESS_INTERVAL_SECS, SUCCESS_DOWNLOAD_INTERVAL_SECS);
			FAILURE_DOWNLOAD_INTERVAL_SECS = GetRegVal(REG_FAILURE_INTERVAL_SECS, FAILURE_DOWNLOAD_INTERVAL_SECS);
			FTP_USERNAME = GetRegVal(REG_USERNAME, FTP_USERNAME);
			FTP_PASSWORD = GetRegVal(REG_PASSWORD, FTP_PASSWORD);
		}

		/// <summary>
		/// A missing or zero DWORD is replaced by the default, which is written back and returned.
		/// An interval of 0 therefore cannot be configured: a missing SuccessIntervalSeconds
		/// becomes 30.
		/// </summary>
		public static int GetRegVal(string varname, int defaultValue)
		{
			var regVal = Registry.GetValue(REG_KEY, varname, 0);
			if (regVal == null || (int)regVal == 0)
			{
				Registry.SetValue(REG_KEY, varname, defaultValue, RegistryValueKind.DWord);
				return defaultValue;
			}
			return (int)regVal;
		}

		/// <summary>
		/// A missing or empty string returns the default, which is written back only when it is
		/// non-empty.
		/// </summary>
		public static string GetRegVal(string varname, string defaultValue)
		{
			var regVal = Registry.GetValue(REG_KEY, varname, String.Empty);
			if (regVal == null || String.IsNullOrEmpty((string)regVal))
			{
				if(!String.IsNullOrEmpty(defaultValue))
				{
					Registry.SetValue(REG_KEY, varname, defaultValue, RegistryValueKind.String);
				}
				return defaultValue;
			}
			return (string)regVal;
		}
		#endregion
		#region "Public Methods"
		public void Start()
		{
			CheckDisposed();
			_stopRequested = false;
			// With a throttle attached, this delay is shortened by the time already spent in the
			// queue.
			SetNextDownload(SUCCESS_DOWNLOAD_INTERVAL_SECS);
		}
		/// <summary>
		/// After the cancel, the completion handler sees Cancelled and does not requeue, so the
		/// controller stays idle until Start.
		/// </summary>
		public void Stop()
		{
			CheckDisposed();
			_stopRequested = true;
			this.KillTimer();
            _eventLogDownloader.CancelAsyncRequest();            
        }
		#endregion
		#region "Private/Protected Methods"
		
		/// <summary>
		/// Example with a throttle: 30 seconds requested and queued 12.4 seconds ago gives 30 - 12
		/// = 18. If it was queued 45 seconds ago, the delay is 0 and the tick runs right away on
		/// the calling thread, still inside the lock.
		/// </summary>
		private void SetNextDownload(int seconds)
		{
			lock (this)
			{
				KillTimer();
				int delaySeconds = seconds;
				if (this.Throttle != null)
				{
					// account for the fact that some time has elapsed
					DateTime dtnow = DateTime.Now;
					TimeSpan ts = dtnow.Subtract(this.EnqueuedTimestamp);
					delaySeconds = (delaySeconds > ts.TotalSeconds) ? (delaySeconds - (int)ts.TotalSeconds) : 0;
				}
				if (delaySeconds > 0)
				{
					_timer = new System.Timers.Timer();
					_timer.Elapsed += TimerElapsed;
					// AutoReset keeps its default of true. While downloads are suspended the timer
					// therefore keeps firing at this interval and retries on each tick.
					_timer.Interval = delaySeconds * 1000;
					// Elapsed is marshalled onto the thread behind the sync object.
					_timer.SynchronizingObject = _sync;
					_timer.Start();
				}
				else
				{
					TimerTick(this, EventArgs.Empty);
				}
			}
		}
		private void TimerElapsed(object sender, ElapsedEventArgs e)
		{
			TimerTick(sender, e);
		}

		private void KillTimer()
		{
			if (_timer != null)
			{
				_timer.Stop();
				_timer.Dispose();
				_timer = null;
			}
		}

		/// <summary>
		/// While the event log preferences do not capture the devices' logs (Options, Event Log),
		/// nothing is downloaded and the controller waits for the next poll. In performance-manager
		/// mode that page shows no Capture Logs, and the logs are always captured.
		/// </summary>
		protected virtual void TimerTick(object sender, EventArgs e)
		{
			ILogPrefs prefs = EventLog.TeltaNexLog.Preferences;
			// Null preferences count as capturing. When capture is off, the controller just
			// reschedules at the success interval.
			if (prefs != null && !prefs.CaptureRALRAREXLogs && !Foundation.ApplicationState.IsPerformanceManager)
			{
				this.RequeueAfterSuccess();
			}
			else if (!this.EventDownloadSuspended)
			{
				this.InitateEventLogDownload();
			}
		}

		/// <summary>
		/// An empty or whitespace file name downloads EventLog.xml.
		/// </summary>
		protected void InitateEventLogDownload(string downloadFileName = "")
		{
			lock (this)
			{
				try
				{
					if (_inTimerTick)
					{
						return;
					}

					_inTimerTick = true;
					// Stops the repeating timer during the download; the next timer comes from a
					// requeue.
					KillTimer();

					if (_eventLogDownloader != null)
					{
                        // Handlers are attached for each download and detached by the completion
                        // handler or the catch below, so they do not pile up.
                        _eventLogDownloader.DownloadCompleted += _eventLogDownloader_DownloadCompleted;
                        _eventLogDownloader.TransferProgress += _eventLogDownloader_TransferProgress;
						if (!String.IsNullOrEmpty(FTP_USERNAME))
						{
							if (String.IsNullOrWhiteSpace(downloadFileName))
							{
                                _eventLogDownloader.DownloadEventLogAsync(
                                    _nodeID, _ftpServer, 21, FTP_USERNAME, FTP_PASSWORD, @"EventLog.xml");
							}
							else
							{
								// Support downloading specific files. Used when need to download user files from different folder and different file name.
                                _eventLogDownloader.DownloadEventLogAsync(_nodeID, _ftpServer, 21,
                                    FTP_USERNAME, FTP_PASSWORD, downloadFileName);
							}
						}
						else
						{
                            _eventLogDownloader.DownloadEventLogAsync(_nodeID, _ftpServer, 21,
                                @"<ftp-username>", @"<ftp-password>", @"EventLog.xml");
						}
					}
				}
				catch (Exception ex)
				{
					// A failure to start is logged and retried after the failure interval.
					this._logEvents.Log(_nodeID, LogType.Warning, LogCategory.technical,
								LogPriority.Medium, DateTime.Now, "_eventLogDownloader_timer_Tick", ex.ToString());
					if (_eventLogDownloader != null)
					{
						_eventLogDownloader.DownloadCompleted -= _eventLogDownloader_DownloadCompleted;
						_eventLogDownloader.TransferProgress -= _eventLogDownloader_TransferProgress;
					}
					this.RequeueAfterFailure();
				}
				finally
				{
					_inTimerTick = false;
				}
			}
		}

        /// <summary>
        /// Bytes add up across progress reports, while rate and elapsed time keep only the latest
        /// values.
        /// </summary>
        private void _eventLogDownloader_TransferProgress(object sender, FTPProgressArgs e)
        {
            _trackingBytesTransferred += e.BytesTransferred;
            _trackingBytesPerSecond = e.BytesPerSecond;
            _trackingElapsedTime = e.ElapsedTime;
        }

        /// <summary>
        /// Outcomes: cancelled means no requeue; an error is logged and requeued as a failure;
        /// otherwise e.Message is the local file path, which is parsed on a separate thread so the
        /// handler returns quickly.
        /// </summary>
        private void _eventLogDownloader_DownloadCompleted(object sender, FTPEventArgs e)
		{
			try
			{
                _eventLogDownloader.DownloadCompleted -= _eventLogDownloader_DownloadCompleted;
                _eventLogDownloader.TransferProgress -= _eventLogDownloader_TransferProgress;

                if (e.Cancelled)
				{
					return;
				}

				if (e.Error != null)
				{
					this._logEvents.Log(_nodeID, LogType.Warning, LogCategory.technical,
						LogPriority.Medium, DateTime.Now, "RALRAREXEventLogDownloader", e.Error.ToString());
					this.RequeueAfterFailure();
					return;
				}

				if (File.Exists(e.Message))
				{
					// A background thread does not keep the process alive at shutdown.
					new Thread(delegate ()
					{
						this.ParseImportedEvents(e);
					}
					) { Name = String.Format("ParseImportedEvents Node ID: {0}", _nodeID), IsBackground = true }.Start();
				}
				else
				{
					this.RequeueAfterFailure();
				}
			}
			catch (Exception ex)
			{
				this._logEvents.Log(_nodeID, LogType.Warning, LogCategory.technical, 
					LogPriority.Medium, DateTime.Now, "RALRAREXEventLogDownloader", ex.ToString());
				this.RequeueAfterFailure();
			}
		}

		/// <summary>
		/// Requeues at the success interval even when the import threw, so a bad file does not
		/// switch to the failure interval.
		/// </summary>
		private void ParseImportedEvents(FTPEventArgs e)
		{
			try
			{
                ImportReceivedLogs(e);
			}
			catch (Exception ex)
			{
				this._logEvents.Log(_nodeID, LogType.Warning, LogCategory.technical,
					LogPriority.Medium, DateTime.Now, "_eventLogDownloader_DownloadCompleted", ex.ToString());
			}
			this.RequeueAfterSuccess();
		}

        /// <summary>
        /// Returns the number of rows logged. FileShare.None keeps the file locked while it is
        /// read. If Import throws, the delete is skipped and the file stays on disk.
        /// </summary>
        protected virtual int ImportReceivedLogs(FTPEventArgs e)
        {
            int retval = 0;
            using (FileStream fsr = new FileStream(e.Message, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                foreach (IBSSEventLogRow row in _importRALRAREXEventLog.Import(fsr))
                {
                    retval++;

                    LogCategory category = LogCategory.general;
                    LogPriority priority;
                    LogType type;
                    // Type 1 becomes low-priority information, 2 a medium warning, and anything
                    // else, including -1 for a missing attribute, a high-priority error.
                    switch (row.Type)
                    {
                        case 1:
                            priority = LogPriority.Low;
                            type = LogType.Information;
                            break;
                        case 2:
                            priority = LogPriority.Medium;
                            type = LogType.Warning;
                            break;
                        case 3:
                        default:
                            priority = LogPriority.High;
                            type = LogType.Error;
                            break;
                    }

                    // Blank parts are skipped. Description "Fan fault", message "Slot 2" and class
                    // "Hardware" give "Fan fault. Slot 2. Hardware".
                    StringBuilder sb = new StringBuilder();
                    if (!String.IsNullOrWhiteSpace(row.Description))
                    {
                        sb.Append(row.Description);
                        sb.Append(". ");
                    }
                    if (!String.IsNullOrWhiteSpace(row.Message))
                    {
                        sb.Append(row.Message);
                        sb.Append(". ");
                    }
                    if (!String.IsNullOrWhiteSpace(row.ClassString))
                    {
                        sb.Append(row.ClassString);
                    }

                    // Falls back to the decimal ID when the template has no name.
                    string name = String.IsNullOrWhiteSpace(row.Name) ? row.ID.ToString() : row.Name;

                    this._logEvents.Log(_nodeID, row.ID, type, category, priority, row.Timestamp, name, sb.ToString(), 0, "Soundweb London");
                }
            }
            File.Delete(e.Message);
            return retval;
        }

        /// <summary>
        /// A stop request ends the polling cycle here. With a throttle, Stop kills the timer and
        /// cancels before the controller is handed back to the queue.
        /// </summary>
        private void RequeueAfterSuccess()
		{
			this.ResetTrackingVars();
			if (_stopRequested)
			{
				return;
			}
			if (this.Throttle != null)
			{
				this.Stop();
				this.Throttle.AddController(this);
			}
			else
			{
				this.SetNextDownload(SUCCESS_DOWNLOAD_INTERVAL_SECS);
			}
		}

		private void ResetTrackingVars()
		{
			_trackingBytesTransferred = 0;
			_trackingBytesPerSecond = 0;
			_trackingElapsedTime = TimeSpan.Zero;
		}

		/// <summary>
		/// Unlike RequeueAfterSuccess, this does not check _stopRequested before rescheduling.
		/// </summary>
		private void RequeueAfterFailure()
		{
			this.ResetTrackingVars();
			if (this.Throttle != null)
			{
				this.Stop();
				this.Throttle.AddFailedController(this);
			}
			else
			{
				this.SetNextDownload(FAILURE_DOWNLOAD_INTERVAL_SECS);
			}
		}

		#region Implement IDisposable

		/// <summary>
		/// Leaves the throttle first, outside the lock, then kills the timer and disposes the
		/// downloader under the lock. The null downloader is what CheckDisposed treats as disposed.
		/// </summary>
		public virtual void Dispose()
		{
			// should already be removed from any queue
			ImportRALRAREXEventLogThrottle throttle = this.Throttle;
			if(throttle != null)
			{
				throttle.RemoveController(this);
			}

			lock (this)
			{
				this.KillTimer();
				if (_eventLogDownloader != null)
				{
					_eventLogDownloader.Dispose();
					_eventLogDownloader = null;
				}
			}
		}

		void CheckDisposed()
		{
			// Disposed state is inferred from the downloader having been set to null in Dispose.
			if (_eventLogDownloader == null)
			{
				throw new ObjectDisposedException("ImportRALRAREXEventLogController");
			}
		}
		#endregion
		#endregion
	}
}
