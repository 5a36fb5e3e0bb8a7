/*
 * Draws meters into a WriteableBitmap on a separate STA thread, and shows it through a HostVisual
 * whose Image lives on that thread. When the element is loaded, the subclass picks, through
 * DispatcherChoices, either a new worker thread or an existing dispatcher and timer. A static
 * count per dispatcher lets the last unloaded panel shut it down. Each timer tick runs
 * WorkerThreadTick on the worker. The tick asks the subclass for a bitmap size, locks the bitmap,
 * calls Draw for every meter under QMeterMapViewModel.LockObject and marks the returned regions
 * dirty. AddMeters takes the same lock, so meters can be added from other threads.
 */
using PMControls.ViewModels;
using GraphicsPlayground;
using Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace Components
{
    public abstract class PMSeparatelyThreadedBitmapMeters
        : VisualWrapper
        , IDisposable
    {
        /// <summary>
        /// Records which one of the three dispatcher choices the subclass made. A second call
        /// throws, and StartMetering throws if no choice was made. CreateNewDispatcher leaves every
        /// property null, so it differs from the notifying choice only in having no callback.
        /// </summary>
        private class DispatcherChoices
            : IDispatcherChoices
        {
            public bool WasExactlyOneChoiceMade { get; private set; }
            public Action<Dispatcher, DispatcherTimer> DispatcherIsFinishedCallback { get; private set; }
            public Dispatcher ExistingDispatcher { get; private set; }
            public DispatcherTimer ExistingTimer { get; private set; }
            public void CreateNewDispatcher()
            {
                EnforceOneChoice();
                WasExactlyOneChoiceMade = true;
            }
            public void CreateNewDispatcherWithNotification(Action<Dispatcher, DispatcherTimer> dispatcherIsFinishedCallback)
            {
                EnforceOneChoice();
                this.DispatcherIsFinishedCallback = dispatcherIsFinishedCallback;
                WasExactlyOneChoiceMade = true;
            }
            public void UseExistingDispatcher(Dispatcher existingDispatcher, DispatcherTimer existingTimer)
            {
                EnforceOneChoice();
                this.ExistingDispatcher = existingDispatcher;
                this.ExistingTimer = existingTimer;
                WasExactlyOneChoiceMade = true;
            }
            private void EnforceOneChoice()
            {
                if (WasExactlyOneChoiceMade)
                    throw new InvalidOperationException("Can only make one dispatcher choice.");
            }
        }

        Image _image;
        protected WriteableBitmap _bitmap;

        /// <summary>
        /// Set when RefreshOnce runs before a worker dispatcher exists, so that a single refresh is
        /// queued once one is assigned.
        /// </summary>
        bool _needsRefreshOnStartup;
        /// <summary>
        /// Makes WorkerThreadTick return at once while an earlier tick on the same thread is still
        /// drawing.
        /// </summary>
        bool _stillWorking;
        Dispatcher _workerThreadDispatcher;
        DispatcherTimer _dispatcherTimer;

        /// <summary>
        /// How many loaded panels draw on each worker dispatcher; the last one unloaded shuts it down.
        /// </summary>
        static readonly Dictionary<Dispatcher, int> _panelsPerDispatcher = new Dictionary<Dispatcher, int>();

        /// <summary>
        /// The meters drawn on each tick. The list is read and changed only while
        /// QMeterMapViewModel.LockObject is held.
        /// </summary>
        List<QMeterMapViewModel.MeterMapItem> _metersST = new List<QMeterMapViewModel.MeterMapItem>();
        HostVisual _hostVisual;

        public PMSeparatelyThreadedBitmapMeters()
            : base()
        {
            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        protected abstract void DecideHowToGetOurDispatcher(IDispatcherChoices choices);

        public Dispatcher WorkerDispatcher { get { return _workerThreadDispatcher; } }

        /// <summary>
        /// A timer obtained through UseExistingDispatcher is shared, so starting or stopping it
        /// affects every panel subscribed to it. Before the timer exists, both this call and
        /// TurnAutoRefreshOff do nothing.
        /// </summary>
        public void TurnAutoRefreshOn()
        {
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Start();
            }
        }

        public void TurnAutoRefreshOff()
        {
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
            }
        }

        public bool IsAutoRefreshOn
        {
            get
            {
                if (_dispatcherTimer == null)
                {
                    return false;
                }

                return _dispatcherTimer.IsEnabled;
            }
        }

        /// <summary>
        /// Queues one tick on the worker dispatcher. If it is called before that dispatcher exists,
        /// it only sets a flag, which the startup path later turns into one tick.
        /// </summary>
        public void RefreshOnce()
        {
            if (_workerThreadDispatcher == null)
            {
                _needsRefreshOnStartup = true;
                return;
            }

            _workerThreadDispatcher.BeginInvoke(new Action(WorkerThreadTick));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            StartMetering();
        }

        private void StartMetering()
        {
            // Unsubscribing means the setup runs only once per instance, even if the element is
            // loaded again.
            this.Loaded -= OnLoaded;

            // Ask visual host to render the HostVisual we create below
            this._hostVisual = new HostVisual();
            this.Child = _hostVisual;

            var choices = new DispatcherChoices();
            DecideHowToGetOurDispatcher(choices);
            if (!choices.WasExactlyOneChoiceMade)
                throw new InvalidOperationException("A choice needs to be made concerning how we will get our dispatcher.");

            // A null ExistingDispatcher means one of the two new-dispatcher choices was made. A
            // new thread is started, and if there is a callback, the calling thread then waits for
            // that thread to finish its setup.
            if (choices.ExistingDispatcher == null)
            {
                StartNewWorkerThread();
                if (choices.DispatcherIsFinishedCallback != null)
                    WaitForDispatcherAndSendNotification(choices.DispatcherIsFinishedCallback);
            }

            else
            {
                    // The timer is assigned before the dispatcher.
                    // InitializeOnExistingWorkerThread then finds it non-null and only adds this
                    // panel's tick handler, instead of creating a second timer.
                    Interlocked.Exchange(ref _dispatcherTimer, choices.ExistingTimer);
                // Registers this panel on the shared dispatcher, so that OnUnloaded shuts the
                // dispatcher down only after its last panel is unloaded.
                CountPanels(choices.ExistingDispatcher, 1);
                Interlocked.Exchange(ref _workerThreadDispatcher, choices.ExistingDispatcher);
                _workerThreadDispatcher.BeginInvoke(new Action(InitializeOnExistingWorkerThread));

                if (_needsRefreshOnStartup)
                {
                    RefreshOnce();
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling every 10 ms, until the worker has created the timer
        /// in InitializeOnExistingWorkerThread. It then passes the worker's dispatcher and timer to
        /// the callback.
        /// </summary>
        private void WaitForDispatcherAndSendNotification(Action<Dispatcher, DispatcherTimer> callback)
        {
            while (_dispatcherTimer == null)
            {
                Thread.Sleep(new TimeSpan(0, 0, 0, 0, 10));
            }

            callback(_workerThreadDispatcher, _dispatcherTimer);
        }

        private void StartNewWorkerThread()
        {
            var thread = new Thread(new ParameterizedThreadStart(InitializeOnNewlyCreatedWorkerThread));
            // WPF objects such as the Image and the bitmap need an STA thread. Marking the thread
            // as background means it does not keep the process alive.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Runs on the new thread. It registers the thread's dispatcher, queues any pending refresh
        /// and builds the visual and the timer, then pumps messages until the dispatcher shuts
        /// down. A refresh queued here runs only after Dispatcher.Run starts, so the timer and
        /// Image already exist by then.
        /// </summary>
        private void InitializeOnNewlyCreatedWorkerThread(object args)
        {
            CountPanels(Dispatcher.CurrentDispatcher, 1);
            Interlocked.Exchange(ref _workerThreadDispatcher, Dispatcher.CurrentDispatcher);

            if (_needsRefreshOnStartup)
            {
                RefreshOnce();
            }

            InitializeOnExistingWorkerThread();

            Dispatcher.Run();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= OnUnloaded;

            // Only the unload that brings the count to zero shuts the worker dispatcher down.
            if (_workerThreadDispatcher != null && CountPanels(_workerThreadDispatcher, -1) == 0)
            {
                // Shuts down the worker thread's dispatcher once no other panel draws on it.
                _workerThreadDispatcher.BeginInvokeShutdown(DispatcherPriority.Render);
            }
        }

        /// <summary>
        /// Adds change to the dispatcher's panel count under a lock, because panels register from
        /// different threads, and returns the new count. A count of zero or below removes the
        /// entry. For example, two panels register (counts 1 and 2); the first unload returns 1,
        /// and the second returns 0 and drops the entry.
        /// </summary>
        private static int CountPanels(Dispatcher dispatcher, int change)
        {
            lock (_panelsPerDispatcher)
            {
                int panels;
                _panelsPerDispatcher.TryGetValue(dispatcher, out panels);
                panels += change;
                if (panels > 0)
                    _panelsPerDispatcher[dispatcher] = panels;
                else
                    _panelsPerDispatcher.Remove(dispatcher);
                return panels;
            }
        }

        /// <summary>
        /// Must run on the worker thread, because the presentation source, the Image and any new
        /// timer belong to the thread that creates them. The first panel on a dispatcher creates
        /// and starts the timer; later panels only subscribe to it.
        /// </summary>
        private void InitializeOnExistingWorkerThread()
        {
            var source = new VisualTargetPresentationSource(_hostVisual);
            _image = new Image();
            source.RootVisual = _image;

            if (_dispatcherTimer == null)
            {
                _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Render, _workerThreadDispatcher);
                _dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 30); //33 is 30 FPS; also, 15 should still be fairly safe, maybe more
                // Only the panel that creates the timer passes it to SubscribeToTimer.
                SubscribeToTimer(_dispatcherTimer);
                _dispatcherTimer.Tick += WorkerThreadTick;
                _dispatcherTimer.Start();
            }
            else
            {
                _dispatcherTimer.Tick += WorkerThreadTick;
            }
        }

        protected virtual void SubscribeToTimer(DispatcherTimer timer)
        {
            // no-op in abstract class; derived classes can implement
        }

        protected abstract void SetNewBitmapPositionAndSizeIfNeeded(Action<int, int, double> setBitmapSizeAndResolution);

        /// <summary>
        /// Passed to the subclass as a callback. The bitmap is created on the first call only, so
        /// later size or resolution values are ignored. A multiplier of 1 gives 96 DPI.
        /// </summary>
        private void SetBitmapSizeAndResolution(int widthInPixels, int heightInPixels, double resolutionMultiplier)
        {
            if (_bitmap == null)
            {
                _bitmap = new WriteableBitmap(
                    widthInPixels,
                    heightInPixels,
                    96 * resolutionMultiplier,
                    96 * resolutionMultiplier,
                    PixelFormats.Bgra32,
                    null);
            }

            if (_image.Source == null)
            {
                _image.Source = _bitmap;
            }
        }

        /// <summary>
        /// Can be called from any thread, because the shared lock keeps the add from racing a tick
        /// that is enumerating the list.
        /// </summary>
        public void AddMeters(QMeterMapViewModel.MeterMapItem meter)
        {
            lock (QMeterMapViewModel.LockObject)
            {
                _metersST.Add(meter);
            }
        }

        private void WorkerThreadTick(object sender, EventArgs e)
        {
            WorkerThreadTick();
        }

        private void WorkerThreadTick()
        {
            if (_stillWorking)
            {
                return;
            }
            _stillWorking = true;

            // The subclass may call SetBitmapSizeAndResolution here. If it does not, no bitmap
            // exists yet.
            SetNewBitmapPositionAndSizeIfNeeded(SetBitmapSizeAndResolution);

            // Clears _stillWorking, so later ticks try again to get a bitmap.
            if (_bitmap == null)
            {
                _stillWorking = false;
                return;
            }

            // Lock keeps the back buffer writable and holds back presentation until Unlock, which
            // shows the dirty rects added in between.
            _bitmap.Lock();

            IntPtr backBufferPointer = _bitmap.BackBuffer;
            int backBufferStride = _bitmap.BackBufferStride;
            // For Bgra32 this is 32 / 8 = 4.
            int bytesPerPixel = _bitmap.Format.BitsPerPixel / 8;

            try
            {
                bool lockAcquired = false;
                try
                {
                    // The lock is held across all meters, so no other holder of it can add, remove
                    // or dispose meters in the middle of a draw.
                    Monitor.Enter(QMeterMapViewModel.LockObject, ref lockAcquired);
                    foreach (var meter in _metersST)
                    {
                        // Disposed meters and meters without a Primary are skipped.
                        if (meter != null && !meter.IsDisposed && meter.Primary != null)
                        {
                            Int32Rect dirtyRegion = Draw(backBufferPointer, backBufferStride, bytesPerPixel, meter);
                            if (!Int32Rect.Equals(dirtyRegion, Int32Rect.Empty))
                            {
                                try
                                {
                                    _bitmap.AddDirtyRect(dirtyRegion);
                                }
                                catch (ArgumentException)
                                {
                                    // If the bitmap rejects the region, the whole bitmap is marked
                                    // dirty instead, so the drawn pixels still show.
                                    _bitmap.AddDirtyRect(new Int32Rect(0, 0, (int)_bitmap.Width, (int)_bitmap.Height));
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (lockAcquired)
                        Monitor.Exit(QMeterMapViewModel.LockObject);
                }
            }
            finally
            {
                // Runs even if a draw throws. The bitmap is never left locked, and _stillWorking
                // does not block later ticks.
                _bitmap.Unlock();
                _stillWorking = false;
            }
        }

        protected abstract Int32Rect Draw(IntPtr backBufferPointer, int backBufferStride, int bytesPerPixel, QMeterMapViewModel.MeterMapItem meter);

        /// <summary>
        /// Stops the timer and removes this panel's tick handler. It then disposes every meter in
        /// the drawing list under the lock, and drops the list, the image source and the bitmap.
        /// </summary>
        public virtual void Dispose()
        {
            if (_dispatcherTimer != null)
            {
                _dispatcherTimer.Stop();
                _dispatcherTimer.Tick -= WorkerThreadTick;
            }

            if (_hostVisual != null)
            {
                _hostVisual = null;
            }

            if (_metersST != null)
            {
                bool lockAcquired = false;
                try
                {
                    Monitor.Enter(QMeterMapViewModel.LockObject, ref lockAcquired);
                    foreach (var meter in _metersST)
                    {
                        meter.Dispose();
                    }

                    _metersST.Clear();
                    _metersST = null;
                }
                finally
                {
                    if (lockAcquired)
                        Monitor.Exit(QMeterMapViewModel.LockObject);
                }
            }

            if (_image != null)
            {
                _image.Source = null;
                _image = null;
            }

            if (_bitmap != null)
            {
                _bitmap = null;
            }
        }
    }
}
