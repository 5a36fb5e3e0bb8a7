/*
 * Holds the measurement connection and coherence settings that the channel view models read, with
 * defaults set in the constructor. The instance subscribes itself to the event aggregator, and a
 * FileClearEvent resets the application endpoint and clears the stored one. Each setter assigns
 * only when the value differs and raises no notifications.
 */
using System.Net;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;

namespace Measurement
{
    public class MeasurementSettingsModel : IMeasurementSettingModel, IHandle<FileClearEvent>
    {
        private readonly IEventAggregator _events;

        public MeasurementSettingsModel(IEventAggregator events)
        {
            GuardClause.Confirm("MeasurementSettingsModel c'tor", events);
            _events = events;
            // Subscribing lets the aggregator deliver FileClearEvent to Handle below.
            _events.Subscribe(this);

            _appEndPoint = new IPEndPoint(new IPAddress(0), 0);
            _platformSelected = MeasurementPlatform.None;
            _autoScanSmaartApp = true;
            _isCohEnabled = true;
            _isCohBlankingEnabled = true;
            // Read as a percentage: SetDataCollection divides it by 100, so 70 blanks points whose
            // coherence is below 0.7.
            _coherenceBlanking = 70;
            StoredTraces = new System.Collections.Generic.List<ITrace>();
        }

        #region Properties

        public IPEndPoint StoredAppEndPoint
        {
            get { return _storedAppEndPoint; }
            set
            {
                // Unlike AppEndPoint, this accepts null, which the file-clear handler uses.
                if (value != _storedAppEndPoint)
                {
                    _storedAppEndPoint = value;
                }
            }
        }

        public System.Collections.Generic.List<ITrace> StoredTraces { get; set; }

        public IPEndPoint AppEndPoint
        {
            get { return _appEndPoint; }

            set
            {
                // Null is ignored, so AppEndPoint stays non-null once constructed.
                if ((value != null) && (value != _appEndPoint))
                {
                    _appEndPoint = value;
                }
            }
        }

        public MeasurementPlatform PlatformSelected
        {
            get { return _platformSelected; }

            set
            {
                if (!value.Equals(_platformSelected))
                {
                    _platformSelected = value;
                }
            }
        }

        public bool AutoScanSmartApp
        {
            get { return _autoScanSmaartApp; }

            set
            {
                if (!value.Equals(_autoScanSmaartApp))
                {
                    _autoScanSmaartApp = value;
                }
            }
        }

        /// <summary>
        /// This starts false, and nothing in this class sets it.
        /// </summary>
        public bool IsConnectionClosed { get; set; }

        public bool IsCohEnabled
        {
            get { return _isCohEnabled; }

            set
            {
                if (value == _isCohEnabled)
                    return;

                _isCohEnabled = value; 
            }
        }

        public bool IsCohBlankingEnabled
        {
            get { return _isCohBlankingEnabled; }

            set
            {
                if (value == _isCohBlankingEnabled)
                    return;

                _isCohBlankingEnabled = value;
            }
        }

        public int CoherenceBlanking
        {
            get { return _coherenceBlanking; }

            set
            {
                if (value == _coherenceBlanking)
                    return;

                _coherenceBlanking = value;
            }
        }
        #endregion

        #region Private members

        private IPEndPoint _appEndPoint;
        private MeasurementPlatform _platformSelected;
        private bool _autoScanSmaartApp;
        private bool _isCohEnabled;
        private bool _isCohBlankingEnabled;
        private int _coherenceBlanking;
        private IPEndPoint _storedAppEndPoint;
        #endregion

        public void Handle(FileClearEvent message)
        {
            AppEndPoint = new IPEndPoint(new IPAddress(0), 0);
            StoredAppEndPoint = null;
        }
    }
}
