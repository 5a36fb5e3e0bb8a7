/*
 * Limits how many event log import controllers run at once and retries failed ones. A background
 * thread moves queued controllers into the running list and starts them up to
 * CONCURRENT_FTP_SESSIONS, and puts failed controllers back in the queue once per
 * FAILURE_DOWNLOAD_INTERVAL_SECS. All lists are guarded by lock(this), and an AutoResetEvent wakes
 * the thread after each change.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using Microsoft.Win32;

namespace NetworkUtils
{
	public class ImportRALRAREXEventLogThrottle : IApplicationDependency
	{
		#region Attributes

		private const string REG_CONCURRENT_FTP_SESSIONS = "ConcurrentFTPSessions";
		private const string REG_FAILURE_INTERVAL_SECS = "FailureIntervalSeconds";

		Thread _queueThread;

		/// <summary>
		/// Read by the queue thread outside the lock; Stop clears it and then signals the event so
		/// a waiting thread notices at once.
		/// </summary>
		bool _running;

		Queue<ImportRALRAREXEventLogController> _importControllers = new Queue<ImportRALRAREXEventLogController>();
		List<ImportRALRAREXEventLogController> _runningControllers = new List<ImportRALRAREXEventLogController>();
		List<ImportRALRAREXEventLogController> _failedControllers = new List<ImportRALRAREXEventLogController>();
		/// <summary>
		/// MinValue makes the first pass of the queue thread treat the failure interval as already
		/// elapsed.
		/// </summary>
		DateTime _lastFailedControllerCheck = DateTime.MinValue;
		AutoResetEvent _queueWait = new AutoResetEvent(false);

		int CONCURRENT_FTP_SESSIONS = 10;
		int FAILURE_DOWNLOAD_INTERVAL_SECS = 300;


		#endregion // Attributes

		#region Construction/Destruction

		public ImportRALRAREXEventLogThrottle()
		{
			FAILURE_DOWNLOAD_INTERVAL_SECS = ImportRALRAREXEventLogController.GetRegVal(REG_FAILURE_INTERVAL_SECS, FAILURE_DOWNLOAD_INTERVAL_SECS);

		}

		#endregion // Construction/Destruction

		#region Private Methods

		void QueueThread()
		{
			do
			{
				try
				{
					// Terminate?
					if (!_running)
					{
						return;
					}

					lock (this)
					{
						DateTime dt = DateTime.Now;

						// It is time to check the error queue?
						if (_lastFailedControllerCheck.AddSeconds(FAILURE_DOWNLOAD_INTERVAL_SECS) < dt)
						{
							_lastFailedControllerCheck = dt;
							// Move failed controllers back to the import queue
							foreach (ImportRALRAREXEventLogController elc in _failedControllers)
							{
								while (_runningControllers.Remove(elc)) ;
								_importControllers.Enqueue(elc);
							}

							_failedControllers.Clear();
						}

						// Start the failed & queue controllers until the working count is at the maximum...
						while (_importControllers.Count > 0 && _runningControllers.Count < CONCURRENT_FTP_SESSIONS)
						{
							ImportRALRAREXEventLogController controller = _importControllers.Dequeue();
							// Added before Start so a throwing Start can go to
							// AddFailedController, which removes it again; Monitor locks are
							// reentrant, so the nested lock is allowed.
							_runningControllers.Add(controller);
							try
							{
								controller.Start();
							}
							catch (Exception ex)
							{
								ExceptionTracker.Send(ex);
								AddFailedController(controller);
							}
						}
						// Loop until empty
					}

					// Terminate?
					if (!_running)
					{
						return;
					}
					// Wait for a change to pump the queue....
					_queueWait.WaitOne(FAILURE_DOWNLOAD_INTERVAL_SECS * 1000);
				}
				catch (Exception ex)
				{
					ExceptionTracker.Send(ex);
					_queueWait.WaitOne(FAILURE_DOWNLOAD_INTERVAL_SECS * 1000);
				}
			}
			while (_running);
		}

		#endregion // Private Methods

		#region Public Methods

		/// <summary>
		/// Add controller to the back of the normal queue.
		/// </summary>
		public void AddController(ImportRALRAREXEventLogController controller)
		{
			lock (this)
			{
				// Each removal frees a session slot, so the thread is woken to fill it.
				while (_runningControllers.Remove(controller))
				{
					_queueWait.Set();
				}

				controller.Throttle = this;
				controller.EnqueuedTimestamp = DateTime.Now;
				_importControllers.Enqueue(controller);
				_queueWait.Set();
			}
		}

		/// <summary>
		/// Removing it from both the running and the failed lists first keeps one failed entry,
		/// which the next interval check requeues.
		/// </summary>
		public void AddFailedController(ImportRALRAREXEventLogController controller)
		{
			lock (this)
			{
				RemoveRunningController(controller);

				controller.EnqueuedTimestamp = DateTime.Now;
				_failedControllers.Add(controller);
				_queueWait.Set();
			}
		}

		public void RemoveController(ImportRALRAREXEventLogController controller)
		{
			lock (this)
			{
				RemoveRunningController(controller);

				// Is it already in the queue?
				if (_importControllers.Contains(controller))
				{
					// Queue has no remove, so it is rebuilt in order without every entry that
					// Equals the controller.
					Queue<ImportRALRAREXEventLogController> cont = new Queue<ImportRALRAREXEventLogController>();

					// Rebuild the queue wiithout this controller...
					while (_importControllers.Count > 0)
					{
						ImportRALRAREXEventLogController c = _importControllers.Dequeue();

						if (!(c.Equals(controller)))
						{
							cont.Enqueue(c);
						}
					}

					_importControllers = cont;
				}

				_queueWait.Set();
				controller.Throttle = null;
			}
		}

		/// <summary>
		/// Also clears the failed list, so a removed controller cannot be requeued by the next
		/// interval check.
		/// </summary>
		private void RemoveRunningController(ImportRALRAREXEventLogController controller)
		{
			while (_runningControllers.Remove(controller))
			{
				_queueWait.Set();
			}

			while (_failedControllers.Remove(controller))
			{
				_queueWait.Set();
			}
		}

		#endregion // Public Methods

		#region IApplicationDependency members

		/// <summary>
		/// Does nothing unless Start ran; only running controllers get Stop, while queued and
		/// failed ones are just dropped.
		/// </summary>
		public void Stop()
		{
			if (_running)
			{
				_running = false;
				_queueWait.Set();

				// Joined before locking, since the thread itself takes this lock; the lists are
				// cleared only after it has exited.
				_queueThread.Join();

				lock (this)
				{
					foreach (ImportRALRAREXEventLogController c in _runningControllers)
					{
						c.Stop();
					}

					_runningControllers.Clear();
					_failedControllers.Clear();
					_importControllers.Clear();
				}
			}
		}

		public void Start()
		{
			CONCURRENT_FTP_SESSIONS = ImportRALRAREXEventLogController.GetRegVal(REG_CONCURRENT_FTP_SESSIONS, CONCURRENT_FTP_SESSIONS);

			_running = true;
			_queueThread = new Thread(() => { this.QueueThread(); });
			_queueThread.Name = "ImportRALRAREXEventLogQueueThread";
			_queueThread.Start();
		}

		#endregion // IApplicationDependency members
	}


	/// <summary>
	/// Owns the single static throttle that the facades reach through Throttle. Start loads the
	/// definitions file beside the assembly first, so if that file cannot be read, Start throws
	/// before the throttle runs.
	/// </summary>
	public class ImportRALRAREXEventLogThrottleInitializer : IApplicationDependency
	{
		/// <summary>
		/// The event definitions that name the imported events, shipped beside the program.
		/// </summary>
		const string DEFINITIONS_FILE = "EventLogDefinitions.txt";

		readonly IBSSEventLogDefReader _logDefs;

		public ImportRALRAREXEventLogThrottleInitializer(IBSSEventLogDefReader logDefs)
		{
			_logDefs = logDefs;
		}

		#region Properties

		public static ImportRALRAREXEventLogThrottle Throttle
		{
			get { return _throttle; }
		}

		#endregion // Properties

		#region Public Methods

		#region IApplicationDependency members

		public void Stop()
		{
			_throttle.Stop();
		}

		public void Start()
		{
			_logDefs.ReadDefinitions(File.ReadAllLines(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), DEFINITIONS_FILE)));
			_throttle.Start();
		}

		#endregion // IApplicationDependency members

		#endregion // Public Methods

		#region Attributes

		private static ImportRALRAREXEventLogThrottle _throttle = new ImportRALRAREXEventLogThrottle();

		#endregion // Attributes
	}
}
