/*
 * Holds one graph point as an X/Y float pair plus a blanked flag. It raises PropertyChanged
 * whenever X or Y is assigned, even to the same value, so bound views redraw. Changing IsBlanked
 * raises no notification.
 */
namespace Measurement
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Foundation.Interfaces;

    /// <summary>
    /// Define a MeasurementGraphDataPoint
    /// </summary>
    public class DataPoint : IDataPoint
    {
        private float _yValue;
        private float _xValue;
        public event PropertyChangedEventHandler PropertyChanged;

        public DataPoint()
        {
            this.IsBlanked = false;
            _yValue = 0.0f;
            _xValue = 0.0f;
        }

        

        public float Y
        {
            get { return _yValue; }
            set
            {
                _yValue = value;
                OnPropertyChanged();
            }
        }

        public float X
        {
            get { return _xValue; }
            set { 
                _xValue = value;
                OnPropertyChanged();
            }
        }

        public bool IsBlanked { get; set; }

        /// <summary>
        /// CallerMemberName fills in "X" or "Y" from the calling setter. The handler is copied to a
        /// local first, so a subscriber removed between the null check and the call cannot cause a
        /// null invocation.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
