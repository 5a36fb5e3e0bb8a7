/*
 * Runs a background unit-of-work loop and records what it produced. A subclass supplies
 * DoUnitOfWork and appends to the shared result list; callers read copies of that list through
 * Result and IsError, poll for the end with Wait, or stop the loop with Cancel or Dispose.
 * ThreadedActionArgs carries the cancel flag to event handlers, and ThreadedActionResult is one
 * recorded outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NetworkSynchronization
{
    /// <summary>
    /// Runs DoUnitOfWork on its own thread, a short pause apart, until it returns false or the
    /// action is cancelled, raising WorkUnitCompleted after each unit and TaskCompleted once at
    /// the end. An exception
    /// in a unit ends the task with an error result that carries it.
    /// </summary>
    public abstract class ThreadedAction : IDisposable
    {
        /// <summary>
        /// Pause between units: a subclass that polls, as PMGoOnlineMain does with Wait(0), checks
        /// about twenty times a second.
        /// </summary>
        const int UNIT_INTERVAL_MS = 50;

        /// <summary>
        /// Subclasses add to this list; they must lock it as Run does, because Result reads it
        /// under the same lock.
        /// </summary>
        protected readonly List<ThreadedActionResult> _results = new List<ThreadedActionResult>();
        readonly ManualResetEvent _completed = new ManualResetEvent(false);
        Thread _thread;
        /// <summary>
        /// Volatile so the worker sees a Cancel made on another thread; it is checked only between
        /// units, so a running unit still finishes.
        /// </summary>
        volatile bool _cancel;

        public event EventHandler<ThreadedActionArgs> WorkUnitCompleted;
        public event EventHandler<ThreadedActionArgs> TaskCompleted;

        public IEnumerable<ThreadedActionResult> Result
        {
            get
            {
                lock (_results)
                {
                    // A copy, so callers can enumerate it while the worker keeps adding.
                    return _results.ToArray();
                }
            }
        }

        public bool IsError
        {
            get { return Result.Any(r => r.SeverityLevel == ThreadedActionResult.Severity.Error); }
        }

        protected abstract bool DoUnitOfWork();

        public void Start()
        {
            _thread = new Thread(Run) { Name = GetType().Name, IsBackground = true };
            _thread.Start();
        }

        void Run()
        {
            try
            {
                bool more = true;
                while (more && !_cancel)
                {
                    more = DoUnitOfWork();
                    // Raised after the last unit as well, when more is already false.
                    Raise(WorkUnitCompleted);
                    if (more)
                    {
                        Thread.Sleep(UNIT_INTERVAL_MS);
                    }
                }
            }
            catch (Exception ex)
            {
                lock (_results)
                {
                    _results.Add(new ThreadedActionResult
                    {
                        Code = ThreadedActionResult.Codes.General,
                        SeverityLevel = ThreadedActionResult.Severity.Error,
                        Message = ToString(),
                        Error = ex
                    });
                }
            }
            // Set before TaskCompleted runs, also after an exception, so a handler that calls
            // Wait(0) already gets true.
            _completed.Set();
            Raise(TaskCompleted);
        }

        void Raise(EventHandler<ThreadedActionArgs> handler)
        {
            if (handler != null)
            {
                // Cancel reports whether Cancel was called, e.g. a TaskCompleted after Dispose
                // carries Cancel = true.
                handler(this, new ThreadedActionArgs { Cancel = _cancel });
            }
        }

        public void Cancel()
        {
            _cancel = true;
        }

        /// <summary>
        /// True once the task has ended; waits at most the given milliseconds for that.
        /// </summary>
        public bool Wait(int milliseconds)
        {
            return _completed.WaitOne(milliseconds);
        }

        public virtual void Dispose()
        {
            Cancel();
            // A thread joining itself never returns, so Dispose called on the worker itself, for
            // example from a TaskCompleted handler, skips the Join.
            if (_thread != null && _thread != Thread.CurrentThread)
            {
                _thread.Join();
            }
        }
    }

    public class ThreadedActionArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public class ThreadedActionResult
    {
        public enum Codes
        {
            General,
            DeviceCheckFailed
        }

        public enum Severity
        {
            Info,
            Warning,
            Error
        }

        public Codes Code { get; set; }
        public Severity SeverityLevel { get; set; }
        public string Message { get; set; }
        public Exception Error { get; set; }

        public override string ToString()
        {
            // E.g. an error from PMGoOnlineMain reads "Error General:
            // NetworkSynchronization.PMGoOnlineMain" followed by a space and the exception's
            // message.
            return String.Format("{0} {1}: {2}{3}", SeverityLevel, Code, Message, Error == null ? String.Empty : " " + Error.Message);
        }
    }

    /// <summary>
    /// Steps of one device's synchronization check, in the order GetDeviceSyncInfo moves it.
    /// </summary>
    public enum DeviceStateEnum
    {
        REQUEST_ATTRIBUTES,
        START_DEVICE_CHECK,
        WAITING_FOR_CONFIG,
        CHECK_STATE,
        NEEDS_PARAMETER_SYNC,
        OK
    }
}
