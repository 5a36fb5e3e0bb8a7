/*
 * A single shared instance collects delegate calls and hands them, one per timer tick, to the
 * sender's WPF Dispatcher. Queuing an equal delegate, sender and data combination again does not
 * add a second entry; it refreshes that entry's timestamp. Because each tick dispatches the entry
 * with the oldest timestamp, refreshing an entry pushes it back. The list is guarded by locking
 * the instance, and an interlocked flag makes a tick that overlaps a running one skip. StopQueue
 * disposes the timer and drops pending entries, and RestartQueue creates a new timer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Utilities
{
    public class QueuedDelegateInvoker
    {
        private static QueuedDelegateInvoker _instance;
        private readonly List<Thunk> _thunkList = new List<Thunk>();
        /// <summary>
        /// 1 while a timer tick is running and 0 otherwise, set and cleared only through
        /// Interlocked in TimerCallback.
        /// </summary>
        private int _inTimerFunc;
        private System.Threading.Timer _timer;

        public delegate void QueuedDelegate(object data);

        private QueuedDelegateInvoker()
        {
        }

        public static QueuedDelegateInvoker Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new QueuedDelegateInvoker();
                    // _instance is assigned before RestartQueue because RestartQueue locks on
                    // _instance.
                    _instance.RestartQueue();
                }
                return _instance;
            }
        }

        public void RestartQueue()
        {
            lock (_instance)
            {
                if (_timer == null)
                {
                    // The first tick comes after 50 ms and then every 50 ms, and each tick
                    // dispatches at most one entry, so the queue drains at up to about 20 entries
                    // per second.
                    _timer = new System.Threading.Timer(TimerCallback, null, TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(50));
                }
            }
        }

        public void StopQueue()
        {
            lock (_instance)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
                // Pending entries are discarded, not dispatched.
                _thunkList.Clear();
            }
        }

        public void QueueDelegate(QueuedDelegate del, DispatcherObject sender, object data)
        {
            lock (_instance)
            {
                // Matches on delegate, sender and data equality, and treats two null data values
                // as equal.
                Thunk found = _thunkList.Find(t =>
                        (del.Equals(t.Delegate) &&
                         sender.Equals(t.Sender) &&
                         ((data == null && t.Data == null) || (data != null && data.Equals(t.Data)))));

                if (found != null)
                {
                    // Refreshing the stamp moves the entry behind older ones, so repeated requests
                    // postpone the call instead of duplicating it. For example, an entry queued at
                    // 0 ms and again at 40 ms is ordered by its 40 ms stamp.
                    found.TimeStamp = DateTime.Now;
                }
                else
                {
                    _thunkList.Add(new Thunk(del, sender, data));
                }
            }
        }

        void TimerCallback(object state)
        {
            // If a previous tick is still running, this tick does nothing.
            if (System.Threading.Interlocked.CompareExchange(ref _inTimerFunc, 1, 0) == 0)
            {
                try
                {
                    Thunk work = null;
                    lock (_instance)
                    {
                        if (_thunkList.Count > 0)
                        {
                            // Linear scan for the oldest timestamp. The comparison is strict, so
                            // on a tie the entry earlier in the list wins.
                            var smallestTimeStamp = _thunkList[0].TimeStamp;
                            work = _thunkList[0];
                            for (int i = 1; i < _thunkList.Count; ++i)
                            {
                                var thunk = _thunkList[i];
                                if (thunk.TimeStamp < smallestTimeStamp)
                                {
                                    work = thunk;
                                    smallestTimeStamp = thunk.TimeStamp;
                                }
                            }
                            _thunkList.Remove(work);
                        }
                    }
                    if (work != null)
                    {
                        // BeginInvoke runs outside the lock and does not wait, so the delegate
                        // executes later on the sender's dispatcher thread.
                        work.Sender.Dispatcher.BeginInvoke(work.Delegate, DispatcherPriority.Normal, work.Data);
                    }
                }
                catch (System.Exception)
                {

                }
                finally
                {
                    // The flag is cleared in finally so that an exception cannot block all later
                    // ticks.
                    System.Threading.Interlocked.Exchange(ref _inTimerFunc, 0);
                }
            }
        }

        /// <summary>
        /// One pending call: the delegate, the DispatcherObject whose Dispatcher will run it, its
        /// argument, and when it was last queued.
        /// </summary>
        private class Thunk
        {
            public readonly QueuedDelegate Delegate;
            public readonly DispatcherObject Sender;
            public readonly object Data;
            public DateTime TimeStamp;

            public Thunk(QueuedDelegate del, DispatcherObject sender, object data)
            {
                Delegate = del;
                Sender = sender;
                Data = data;
                TimeStamp = DateTime.Now;
            }
        }
    }
}
