/*
 * Runs a background task that logs the user out once the system has been idle for the configured
 * number of minutes. Each pass computes the seconds left as the timeout minus the current idle
 * time, then sleeps one second at a time for that many seconds. It then recomputes, so any
 * activity during the wait pushes the deadline back. A duration change cuts the wait short; the
 * task ends on a zero duration, on Dispose, or at the deadline.
 */
using Foundation;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public class AutoLogOffTimeOutTimer : IDisposable
    {
        const long HEARTBEAT = 1;

        private readonly CancellationTokenSource _tokenSource;
        private Task _timeOutTask;

        /// <summary>
        /// These are longs read and written only through Interlocked, because the timer task and
        /// outside callers share them; the two flags hold 1 for true and 0 for false.
        /// </summary>
        private long _timeOutDurationInMinutes;
        private long _hasCompleted;
        private long _timeOutDurationChanged;

        public AutoLogOffTimeOutTimer(long timeOutDuration)
        {
            HasCompleted = false;
            TimeOutDurationInMinutes = timeOutDuration;
            // Cleared after the duration is assigned, because the duration setter raises this
            // flag.
            TimeOutDurationChanged = false;
            _tokenSource = new CancellationTokenSource();
            // The task is started with the token, so when the loop throws on cancellation the task
            // ends in the Canceled state that IsRunning checks.
            _timeOutTask = new Task(TimerAction, _tokenSource.Token);
            _timeOutTask.Start();
        }

        public long TimeOutDurationInMinutes
        {
            get { return Interlocked.Read(ref _timeOutDurationInMinutes); }
            set
            {
                Interlocked.Exchange(ref _timeOutDurationInMinutes, value);
                // Raising the flag makes the waiting loop stop sleeping and recompute the
                // remaining time with the new duration.
                TimeOutDurationChanged = true;
            }
        }

        public void DestroyTimer()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (IsRunning)
            {
                _tokenSource.Cancel();
                _tokenSource.Dispose();
            }
        }

        private bool TimeOutDurationChanged
        {
            get
            {
                long b = Interlocked.Read(ref _timeOutDurationChanged);
                // Reading consumes the flag: each read resets it to false, so one change is seen
                // by only one check.
                TimeOutDurationChanged = false; // Reset it when asked
                return (b == 1);

            }
            set
            {
                int changed = value ? 1 : 0;
                Interlocked.Exchange(ref _timeOutDurationChanged, changed);
            }
        }

        public bool IsRunning => !_timeOutTask.IsCanceled && !HasCompleted;

        private bool HasCompleted
        {
            get { return (1 == Interlocked.Read(ref _hasCompleted)); }
            set
            {
                int completed = value ? 1 : 0;
                Interlocked.Exchange(ref _hasCompleted, completed);
            }
        }

        private void TimerAction()
        {
            while (true)
            {
                // A zero duration makes the task cancel itself instead of timing out at once.
                if (TimeOutDurationInMinutes == 0)
                {
                    _tokenSource.Cancel();
                }
                _tokenSource.Token.ThrowIfCancellationRequested();

                // Example: 5 minutes gives 300 seconds; with 120 seconds idle, 180 remain, so the
                // loop below sleeps 180 times before checking again.
                long timeRemaining = (long)TimeSpan.FromMinutes((double)TimeOutDurationInMinutes).TotalSeconds - (long)ActivityMonitor.GetIdleTimeInSeconds();
                if (timeRemaining <= 0)
                {
                    // Set before the logout is dispatched, so IsRunning turns false and a later
                    // Dispose does nothing; the logout is queued on the UI dispatcher only when an
                    // application object exists.
                    HasCompleted = true;
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                          {
                              global::Utilities.TeltaNexApplication.SystemFunctions.AutoLogoutUser(Foundation.AccessControlLogOutReason.TimeoutExpired);
                          }));
                    }
                    return;
                }

                long heartBeatCount = timeRemaining / HEARTBEAT;
                for (long i = 0; i < heartBeatCount && !TimeOutDurationChanged; i++)
                {
                    _tokenSource.Token.ThrowIfCancellationRequested();
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                }
            }
        }
    }
}
