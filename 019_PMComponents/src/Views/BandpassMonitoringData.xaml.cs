/*
 * Groups a type label with a clip indicator and two meter view models, level and peak, for one
 * bandpass. The three view models are disposed together.
 */
using System.ComponentModel;
using Components;
using Components.ViewModels;

namespace PMComponents.Views
{
    /// <summary>
    /// Data to represent bandpass monitoring in the EQ tuning panel UI.
    /// </summary>
    public class BandpassMonitoringData : INotifyPropertyChanged
    {
        private bool _isDisposed;

        public string Type { get; private set; }

        public QIndicatorViewModel ClipViewModel { get; private set; }

        public QMeterViewModel MeterViewModel { get; private set; }

        public QMeterViewModel PeakMeterViewModel { get; private set; }

        public BandpassMonitoringData(string type, QIndicatorViewModel clipVm, QMeterViewModel meterVm, QMeterViewModel peakMeterVm)
        {
            Type = type;
            ClipViewModel = clipVm;
            MeterViewModel = meterVm;
            PeakMeterViewModel = peakMeterVm;
        }

        public void Dispose()
        {
            // Repeated calls return at once, so each child is disposed only once. The flag is set
            // after the three calls, so if one of them throws, a later call disposes all three
            // again.
            if (_isDisposed) { return; }
            ClipViewModel.Dispose();
            MeterViewModel.Dispose();
            PeakMeterViewModel.Dispose();
            _isDisposed = true;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber that detaches between the
            // null check and the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
