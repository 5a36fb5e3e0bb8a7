using System;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Screen = Caliburn.Micro.Screen;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Utilities;

namespace Measurement
{
    /// <summary>
    /// The View Model for the MeasurementFindDelayView
    /// </summary>
    public class MeasurementFindDelayViewModel : Screen, IMeasurementFindDelayViewModel, IDisposable,
                                                 IHandle<MeasurementFindDelayReply>
    {
        #region [ Private Variables ]

        private float _measuredDelay;
        private int _progressStatusValue;
        private string _channelName;
        private readonly IMeasurementMessageManager _msrmtManager;
        private readonly IEventAggregator _events;

        #endregion

        #region [ C'Tor ]

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementFindDelayViewModel"/> class.
        /// </summary>
        /// <param name="msrmtManager">The measurement manager.</param>
        /// <param name="events">The Caliburn event agregator.</param>
        public MeasurementFindDelayViewModel(IMeasurementMessageManager msrmtManager,
                                             IEventAggregator events)
        {
            GuardClause.Confirm("MeasurementFindDelayViewModel C'tor", msrmtManager, events);
            _msrmtManager = msrmtManager;
            _events = events;
            _events.Subscribe(this);
            DisplayName = "Delay Finder";

            //Insert command
            InsertCommand = new RelayCommand(a => InsertDelay());
        }

        #endregion

        #region [ Public Properties ]

        /// <summary>
        /// Gets or sets a value indicating whether this instance is insert delay.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is insert delay; otherwise, <c>false</c>.
        /// </value>
        public bool IsInsertDelay { get; set; }

        /// <summary>
        /// Gets or sets the insert command.
        /// </summary>
        /// <value>
        /// The insert command.
        /// </value>
        public ICommand InsertCommand { get; set; }

        /// <summary>
        /// Gets the measured delay.
        /// </summary>
        /// <value>
        /// The measured delay.
        /// </value>
        public float MeasuredDelay
        {
            get { return _measuredDelay; }
            set
            {
                if (_measuredDelay != value)
                {
                    _measuredDelay = value;
                    NotifyOfPropertyChange(() => MeasuredDelay);
                }
            }
        }

        /// <summary>
        /// Gets and sets the progress status of the delay measurement
        /// </summary>
        public int ProgressStatusValue
        {
            get { return _progressStatusValue; }
            set
            {
                if (_progressStatusValue != value)
                {
                    _progressStatusValue = value;
                    NotifyOfPropertyChange(() => ProgressStatusValue);
                }
            }
        }

        /// <summary>
        /// Gets the minimum progress value of a delta measurement.
        /// </summary>
        public short MinProgressValue => 0;
        
        /// <summary>
        /// Gets the maximum progress value of a delta measurement.
        /// </summary>
        public short MaxProgressValue => 100;

        #endregion

        #region [ Public Methods ]

        /// <summary>
        /// Initializes the specified channn name.
        /// </summary>
        /// <param name="channnelName">Name of the channn.</param>
        public void Initialize(string channnelName)
        {
            // Resetting to zero clears the delay from an earlier channel, since this view model
            // may be shown again for a new one.
            MeasuredDelay = 0;
            _channelName = channnelName;
        }

        /// <summary>
        /// Closes the dialog and sets the flag to insert the found delay measurement
        /// </summary>
        public void InsertDelay()
        {
            // The flag is set before closing so whoever reads IsInsertDelay after the dialog
            // returns sees the user's choice.
            IsInsertDelay = true;
            TryClose(true);
        }

        /// <summary>
        /// Causes the measurement device to measurement the delay time
        /// </summary>
        public void FindDelay()
        {
            // Progress goes back to the minimum on every run and reaches the maximum only when a
            // matching reply arrives; no values in between are set here.
            ProgressStatusValue = MinProgressValue;
            _msrmtManager.FindDelay(_channelName);
        }

        /// <summary>
        /// Action to be call when Cancel button is clicked, closes the dialog and sets the insert delay flag to false
        /// </summary>
        public void OnCancel()
        {
            IsInsertDelay = false;
            TryClose(false);
        }

        #endregion

        #region [ Caliburn's Methods ]

        /// <summary>
        /// Will handle events posted from the Event Aggregator
        /// </summary>
        /// <param name="message">The message.</param>
        public void Handle(MeasurementFindDelayReply message)
        {
            // Replies for another channel are ignored, so a dialog only shows delays measured for
            // the channel passed to Initialize.
            if (message == null || message.ChannelName != _channelName)
                return;
            // The delay is set before the progress is raised to the maximum, so the full bar never
            // shows alongside an old value.
            MeasuredDelay = message.DelayOutput;
            ProgressStatusValue = MaxProgressValue;
        }

        /// <summary>
        /// Callibran - Will clean everything up
        /// </summary>
        public void Dispose()
        {
            // Unsubscribing stops this instance from receiving replies after the dialog is gone.
            if (_events == null) return;
            _events.Unsubscribe(this);
        }

        /// <summary>
        /// After the view has loaded, find the delay time
        /// </summary>
        /// <param name="view">The view.</param>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Measuring starts as soon as the view loads, so Initialize must have been called with
            // the channel name before the dialog is shown.
            FindDelay();
        }

        #endregion
    }
}
