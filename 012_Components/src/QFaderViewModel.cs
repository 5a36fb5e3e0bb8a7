/*
 * Fader view model that adds an editable cap brush to the subranged base behavior. Each instance
 * starts from one shared default brush.
 */
using System.ComponentModel;
using System.Windows.Media;
using Foundation.Interfaces;


namespace Components
{
    public class QFaderViewModel : QSubrangedViewModel
    {
        /// <summary>
        /// The default cap brush is static; each fader keeps its own cap brush, starting from that default.
        /// </summary>
        static private Brush _faderCapColor;

        private Brush _capColor = _faderCapColor;

        static QFaderViewModel()
        {
            _faderCapColor = new SolidColorBrush(Colors.Red);
            // Freezing makes the shared red default immutable, so every fader still holding it
            // sees the same unchanged brush.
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
            get { return _capColor; }
            set
            {
                _capColor = value;
                // Raises change notification so bound views pick up the new cap brush.
                OnPropertyChanged("FaderCapColor");
            }
        }
    }
}
