using System.ComponentModel;
using System.Windows.Media;
using Foundation.Interfaces;


namespace Components
{
    public class QFaderViewModel : QSubrangedViewModel
    {
        /// <summary>
        /// The cap brush is static, so setting FaderCapColor on one fader changes it for every
        /// fader, yet only the instance that was set raises the change event.
        /// </summary>
        static private Brush _faderCapColor;

        static QFaderViewModel()
        {
            _faderCapColor = new SolidColorBrush(Colors.Red);
            // The default brush is frozen so it can be shared across threads and instances; a
            // brush assigned later is stored as given.
            _faderCapColor.Freeze();
        }

        public QFaderViewModel(IQSubrangedModel model)
            : base(model)
        {
        }

        [DisplayName("Fader Cap Color"),
        Description("The color of the fader cap."),
	    Editor("TELTANEX.VALRIBEX.WPFControls.ColorEditor", typeof(System.Drawing.Design.UITypeEditor)),
        Category("Appearance")]
        public Brush FaderCapColor
        {
            get { return _faderCapColor; }
            set
            {
                _faderCapColor = value;
                OnPropertyChanged("FaderCapColor");
            }
        }
    }
}
