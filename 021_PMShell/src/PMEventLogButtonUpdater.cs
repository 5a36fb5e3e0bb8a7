/*
 * Flashes a button when the event log reader reports an entry that passes the user's warning
 * preferences. Medium and low entries alternate the icon between neutral and yellow, and high
 * entries alternate between neutral and red. After twelve timer ticks, a high alert stays red and
 * a medium alert goes back to neutral. The state enum's order decides which alert may replace
 * another. Opening the log viewer puts the button back to neutral. Timer ticks run off the UI
 * thread, so every button change goes through the ISynchronizeInvoke taken from IoC, and Dispose
 * unhooks all events and the timer.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Caliburn.Micro;
using EventLog;
using Foundation;

namespace PMShell
{
    /// <summary>
    /// Flashes the event log button when accepted log entries arrive, leaving it red after high priority entries
    /// </summary>
    public class PMEventLogButtonUpdater : IDisposable
    {
        /// <summary>
        /// Twelve ticks at 166 ms come to about 2 seconds: six neutral frames and six alert frames.
        /// The tick on which the count reaches 12 settles the final look.
        /// </summary>
        private const int NUM_TIMES_TO_FLASH = 12;

        /// <summary>
        /// The order of the values matters, because handlers compare states with less-than. A
        /// medium alert starts only from Neutral. A high alert starts from Neutral or
        /// FlashingMedium, so it can override yellow but does not restart while the button is
        /// already red.
        /// </summary>
        private enum EventLogButtonState
        {
            Neutral,
            FlashingMedium,
            High,
            FlashingHigh
        }

        private ISynchronizeInvoke _synchronizer;

        private Button _eventLogButton;

        private EventLogButtonState _state = EventLogButtonState.Neutral;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread and keeps repeating until
        /// stopped. This is why TimerElapsed takes a lock and SetButtonState marshals to the UI
        /// thread.
        /// </summary>
        private Timer _timer = new Timer(166);
        private int _timesFlashed = 0;

        private Image _neutralImage;
        private Image _redImage;
        private Image _yellowImage;

        private DropShadowEffect _redEffect;
        private DropShadowEffect _yellowEffect;

        private WarningOptions _logEntryOptions;

        public PMEventLogButtonUpdater(Button eventLogButton)
        {
            _synchronizer = IoC.Get<ISynchronizeInvoke>(null);

            EventLogReader.HighPriorityEvent += HandleHighPriorityEvent;
            EventLogReader.MediumPriorityEvent += HandleMediumPriorityEvent;
            EventLogReader.LowPriorityEvent += HandleLowPriorityEvent;

            // Stop the events when the event log window is open
            TeltaNexEventLogViewer.Instance.EventLogActivated += HandleEventLogActivated;
            
            // This is only an initial snapshot. AcceptEvent reads the preferences again for each
            // entry, so changes made while the program runs take effect at once.
            _logEntryOptions = TeltaNexLog.Preferences.WarningPrefs;
            
            _timer.Elapsed += TimerElapsed;
            _eventLogButton = eventLogButton;


            String tExecutableAssemblyName = "PMShell";
            // The pack URIs point at images compiled into the PMShell assembly. Each image is
            // created once and reused as the button content.
            _neutralImage = MakeImage(string.Format("pack://application:,,,/{0};component/Resources/SmallIcons/Event Log Inverted Color.png", tExecutableAssemblyName));
            _yellowImage = MakeImage(string.Format("pack://application:,,,/{0};component/Resources/SmallIcons/Event Log Yellow.png", tExecutableAssemblyName));
            _redImage = MakeImage(string.Format("pack://application:,,,/{0};component/Resources/SmallIcons/Event Log Red.png", tExecutableAssemblyName));

            _redEffect = CreateDropShadowEffect(Colors.Red);
            _yellowEffect = CreateDropShadowEffect(Colors.Yellow);

            // The button starts neutral, matching the initial Neutral state.
            SetButtonState(_neutralImage);
        }

        public void Dispose()
        {
            EventLogReader.HighPriorityEvent -= HandleHighPriorityEvent;
            EventLogReader.MediumPriorityEvent -= HandleMediumPriorityEvent;
            EventLogReader.LowPriorityEvent -= HandleLowPriorityEvent;
            TeltaNexEventLogViewer.Instance.EventLogActivated -= HandleEventLogActivated;
            // Because the timer is nulled afterwards, a second Dispose skips the timer cleanup.
            if (_timer != null)
            {
                StopTimer();
                _timer.Elapsed -= TimerElapsed;
                _timer.Dispose();
                _timer = null;
            }
        }

        private void HandleEventLogActivated()
        {
            // When the button is already neutral, nothing needs to be reset.
            if (_state != EventLogButtonState.Neutral)
            {
                lock (this)
                {
                    StopTimer();
                    // The state goes back to Neutral before the image is set, so a later medium
                    // alert can start flashing again.
                    _state = EventLogButtonState.Neutral;
                    SetButtonState(_neutralImage);

                    // Num times flashed is staying on the old value, or else the button won't flash next time. We need to reset it
                    _timesFlashed = NUM_TIMES_TO_FLASH;
                    StartFlashing();
                }
            }
        }

        private void HandleLowPriorityEvent(EventLog.logPriority priority, EventLog.logType type, EventLog.logCategory category, UInt64 errID)
        {
            // Don't flash every time Event Log gets changed
            if (!TeltaNexEventLogViewer.Instance.IsActive)
            {
                if (AcceptEvent(priority, type, category))
                {
                    // Accepted low-priority entries get the same yellow flash as medium ones.
                    FlashMedium();
                }
            }
        }

        private void HandleMediumPriorityEvent(EventLog.logPriority priority, EventLog.logType type, EventLog.logCategory category, UInt64 errID)
        {
            // Don't flash every time Event Log gets changed
            if (!TeltaNexEventLogViewer.Instance.IsActive)
            {
                if (AcceptEvent(priority, type, category))
                {
                    FlashMedium();
                }
            }
        }

        void FlashMedium()
        {
            if (_state < EventLogButtonState.FlashingMedium)
            {
                // Medium priority logs flash yellow
                _state = EventLogButtonState.FlashingMedium;
                StartFlashing();
            }
        }

        private void HandleHighPriorityEvent(EventLog.logPriority priority, EventLog.logType type, EventLog.logCategory category, UInt64 errID)
        {
            // Don't flash every time Event Log gets changed
            if (!TeltaNexEventLogViewer.Instance.IsActive)
            {
                if (AcceptEvent(priority, type, category))
                {
                    if (_state < EventLogButtonState.High)
                    {
                        // The state jumps straight to FlashingHigh. The steady High state is only
                        // reached when the timer finishes its cycle.
                        _state = EventLogButtonState.FlashingHigh;
                        StartFlashing();
                    }
                }
            }
        }

        private bool AcceptEvent(logPriority priority, logType type, logCategory category)
        {
            // The preferences are read again here, and the three filters below use the field
            // rather than a local copy.
            _logEntryOptions = TeltaNexLog.Preferences.WarningPrefs;
            if (AcceptPriority(priority) && AcceptType(type) && AcceptCategory(category))
            {
                return true;
            }
            return false;
        }

        private bool AcceptPriority(logPriority priority)
        {
            // The flags are checked in a fixed order of precedence. For example, if both
            // ShowHighPriority and ShowLowPriority are set, the high check returns first, so a Low
            // entry is rejected.
            if (Options.CustomizeWarningsDialogViewModel.EvalBits(_logEntryOptions, WarningOptions.ShowNoPriority))
                return false;

            if (Options.CustomizeWarningsDialogViewModel.EvalBits(_logEntryOptions, WarningOptions.ShowHighPriority))
            {
                if (priority == logPriority.High)
                {
                    return true;
                }
                return false;
            }
            if (Options.CustomizeWarningsDialogViewModel.EvalBits(_logEntryOptions, WarningOptions.ShowMediumPriority))
            {
                if(priority == logPriority.Medium || priority == logPriority.High)
                {
                    return true;
                }
                return false;
            }
            // The lowest threshold admits all three priorities. If no threshold flag is set, the
            // method falls through and rejects the entry.
            if (Options.CustomizeWarningsDialogViewModel.EvalBits(_logEntryOptions, WarningOptions.ShowLowPriority))
            {
                if (priority == logPriority.Low || priority == logPriority.Medium || priority == logPriority.High)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        private bool AcceptType(logType type)
        {
            // Each known type is gated by its own flag: Error by ShowErrors, Info by ShowWarnings
            // and Success by ShowInformation. Any other type is accepted.
            switch(type)
            {
                case logType.Error:
                    if (!Options.CustomizeWarningsDialogViewModel.EvalBits(_logEntryOptions, WarningOptions.ShowErrors))
                        return false;
                    break;
                case logType.Info:
                    if (!Options.CustomizeWarningsDialogViewModel.EvalBits(_logEntryOptions, WarningOptions.ShowWarnings))
                        return false;
                    break;
                case logType.Success:
                    if (!Options.CustomizeWarningsDialogViewModel.EvalBits(_logEntryOptions, WarningOptions.ShowInformation))
                        return false;
                    break;
            }
            return true;
        }

        private bool AcceptCategory(logCategory category)
        {
            // Same pattern as AcceptType: Service, User and Common each need their own flag, and
            // any other category passes.
            switch(category)
            {
                case logCategory.Service:
                    if (!Options.CustomizeWarningsDialogViewModel.EvalBits(_logEntryOptions, WarningOptions.ShowServiceCategory))
                        return false;
                    break;
                case logCategory.User:
                    if (!Options.CustomizeWarningsDialogViewModel.EvalBits(_logEntryOptions, WarningOptions.ShowUserCategory))
                        return false;
                    break;
                case logCategory.Common:
                    if (!Options.CustomizeWarningsDialogViewModel.EvalBits(_logEntryOptions, WarningOptions.ShowCommonCategory))
                        return false;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Must be called within lock statement
        /// </summary>
        private void StopTimer()
        {
            _timer.Stop();
            // Resetting the count means the next start begins on an even, neutral frame.
            _timesFlashed = 0;
        }

        /// <summary>
        /// Must be called within lock statement
        /// </summary>
        private void StartFlashing()
        {
            // Restarting clears the count, so a new alert that arrives mid-flash begins a full
            // twelve-tick cycle again.
            StopTimer();
            _timer.Start();
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (this)
            {
                // A System.Timers.Timer can still deliver an Elapsed call after Stop. Checking
                // Enabled under the lock drops such late ticks.
                if (!_timer.Enabled)
                    return;

                // For example, counts 0 to 11 draw neutral, alert, neutral, and so on, ending on
                // an alert frame at 11. The tick that finds 12 fixes the final look and stops the
                // timer.
                if (_timesFlashed == NUM_TIMES_TO_FLASH)
                {
                    //Once the button has flashed its due diligence, that there are issues, set it to a solid state that won't flash. If the alert has been acknowledged, it should stay neutral.
                    if (_state == EventLogButtonState.FlashingHigh)
                    {
                        _state = EventLogButtonState.High;
                        SetButtonState(_redImage, _redEffect);
                    }
                    else if (_state == EventLogButtonState.FlashingMedium)
                    {
                        _state = EventLogButtonState.Neutral;
                        SetButtonState(_neutralImage);
                    }
                    StopTimer();
                    return;
                }

                // Even: normal state
                if ((_timesFlashed % 2) == 0)
                {
                    SetButtonState(_neutralImage);
                }
                // Odd: flash to the alert color
                else
                {
                    if (_state == EventLogButtonState.FlashingHigh)
                    {
                        SetButtonState(_redImage, _redEffect);
                    }
                    else if (_state == EventLogButtonState.FlashingMedium)
                    {
                        SetButtonState(_yellowImage, _yellowEffect);
                    }
                }

                _timesFlashed++;
            }
        }

        private void SetButtonState(Image image, Effect effect = null)
        {
            // Calls from timer or reader threads are queued asynchronously with BeginInvoke, so
            // the button may change after this method returns. Calls made on the UI thread apply
            // at once.
            if (_synchronizer.InvokeRequired)
            {
                _synchronizer.BeginInvoke(new Action<Image, Effect>(MarshalledSetButtonState), new object[] { image, effect });
            }
            else
            {
                MarshalledSetButtonState(image, effect);
            }
        }

        private void MarshalledSetButtonState(Image image, Effect effect)
        {
            _eventLogButton.Content = image;
            // A null effect removes any shadow left by an earlier alert frame.
            _eventLogButton.Effect = effect;
        }
        
        private Image MakeImage(string path)
        {
            Uri fileUri = new Uri(path,UriKind.RelativeOrAbsolute);
            Image img = new Image();
            // The size is fixed at 16 by 16 so that every state image occupies the same space in
            // the button.
            img.Width = img.Height = 16;
            img.Source = new System.Windows.Media.Imaging.BitmapImage(fileUri);
            return img;
        }

        private DropShadowEffect CreateDropShadowEffect(Color color)
        {
            // With a shadow depth of 0 the shadow sits directly under the icon, so the blur shows
            // as a coloured glow all round it.
            return new DropShadowEffect()
            {
                Color = color,
                Opacity = 1,
                ShadowDepth = 0,
                BlurRadius = 12
            };
        }
    }
}
