/*
 * Exposes a meter's peak and fill settings for binding by reading and writing them straight
 * through to the IQMeterModel it was built with, holding no copies of its own. Every setter stores
 * the value in the model and then raises a change notification, even when the value is unchanged,
 * so bound views always read the model's current setting.
 */
using System.Windows.Media;
using Foundation.Interfaces;

namespace Components
{
    /// <summary>
    /// A meter: a sub-ranged control that shows its state variable's level as a fill, with an
    /// optional peak line.
    /// </summary>
    public class QMeterViewModel : QSubrangedViewModel
    {
        /// <summary>
        /// The same object the base class receives, kept here under its meter type to reach the
        /// peak and fill settings.
        /// </summary>
        private readonly IQMeterModel _qMeterModel;

        public QMeterViewModel(IQMeterModel model)
            : base(model)
        {
            _qMeterModel = model;
        }

        public double PeakDecayRate
        {
            get { return _qMeterModel.PeakDecayRate; }
            set
            {
                _qMeterModel.PeakDecayRate = value;
                OnPropertyChanged("PeakDecayRate");
            }
        }

        public double PeakLineThickness
        {
            get { return _qMeterModel.PeakLineThickness; }
            set
            {
                _qMeterModel.PeakLineThickness = value;
                OnPropertyChanged("PeakLineThickness");
            }
        }

        public bool DrawPeakLine
        {
            get { return _qMeterModel.DrawPeakLine; }
            set
            {
                _qMeterModel.DrawPeakLine = value;
                OnPropertyChanged("DrawPeakLine");
            }
        }

        public Brush FillBrush
        {
            get { return _qMeterModel.FillBrush; }
            set
            {
                _qMeterModel.FillBrush = value;
                OnPropertyChanged("FillBrush");
            }
        }

        public LinearGradientBrush ForegroundMask
        {
            get { return _qMeterModel.ForegroundMask; }
            set
            {
                _qMeterModel.ForegroundMask = value;
                OnPropertyChanged("ForegroundMask");
            }
        }
    }
}
