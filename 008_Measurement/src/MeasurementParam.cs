/*
 * Models one measurement channel: its name, owning group name and type, delay, sample rate and
 * running state. Delay changes are reported through the standard PropertyChanged event.
 * Delay-tracking and running-state changes are published as messages on the event aggregator given
 * to the constructor, tagged with the channel and group identity.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;

namespace Measurement
{
    public class MeasurementParam : IMeasurementParam
    {
        #region fields

        private string _displayName;
        private bool _isPlaying;
        private string _groupName;
        private SAPI_GROUP_TYPE _groupType;
        private float _delay;
        private bool _delayTrackState;
        private IEventAggregator _events;
        private int _sampleRate;

        #endregion

        #region Constructors

        public MeasurementParam(string name, IEventAggregator events)
        {
            this._displayName = name;
            this._isPlaying = false;
            _events = events;
            // Goes through the Delay setter, which raises PropertyChanged. During construction no
            // handler can be attached yet, so nothing is notified.
            this.Delay = 0.0f;
        }

        #endregion
        #region IDisposable

        public void Dispose()
        {
        }

        #endregion

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }

        }

        public float Delay
        {
            get
            {
                return _delay;
            }
            // Notifies on every assignment, even when the value is unchanged, unlike
            // DelayTrackState.
            set
            {
                _delay = value;
                OnPropertyChanged("Delay");
            }
        }

        public bool DelayTrackState
        {
            get
            {
                return _delayTrackState;
            }
            set
            {
                // Publishes only on a real change. The message carries the current GroupName and
                // GroupType, which MeasurementGroup.AddChannel fills in; before that they hold
                // null and the enum default.
                if (!_delayTrackState.Equals(value))
                {
                    _delayTrackState = value;
                    _events.Publish(new DelayTrackStateChanged() { GroupName = GroupName, ChannelName = DisplayName, GroupType = GroupType });
                }
            }
        }

        /// <summary>
        /// Assigning IsPlaying stores the flag without any message, whereas SetRunningStatus stores
        /// it and also publishes.
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set { _isPlaying = value; }
        }

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                // Null or whitespace values are ignored, and the previous group name is kept.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _groupName = value;
                }
            }
        }

        public int SampleRate
        {
            get { return _sampleRate; }
            set { _sampleRate = value; }
        }

        public SAPI_FFT FFT { get; set; }

        public SAPI_GROUP_TYPE GroupType
        {
            get { return _groupType; }
            set
            {
                string gtype = value.ToString();
                if (!string.IsNullOrWhiteSpace(gtype))
                {
                    Enum.TryParse(gtype, out _groupType);
                }
            }
        }

        public SAPI_MEAS_TYPE MeasurementType { get; set; }

        public bool Play()
        {
            return true;
        }

        public bool Stop()
        {
            return true;
        }

        public void SetRunningStatus(bool newValue)
        {
            _isPlaying = newValue;
            // Publishes on every call, even if the flag already had this value. Listeners identify
            // the channel by DisplayName and GroupType.
            _events.Publish(new MsrmtRunningStatusChangedEvent() { ChannelName = DisplayName, GroupType = this.GroupType, IsPlaying = newValue });
        }

        #region RASED PROPERTY CHANGED 

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name only when a handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
