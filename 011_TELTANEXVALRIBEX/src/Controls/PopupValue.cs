using System.Drawing;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Storage;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A small borderless window beside a continuous control that shows the control's value while
    /// it is being moved. Its location is a fraction of the control's width (X) and height (Y);
    /// after FadeOut it stays a moment, then fades and hides.
    /// </summary>
    public class PopupValue : Form
    {
        private const int HoldTicks = 10;   // 50 ms ticks shown at full opacity before fading
        private readonly TeltaNexContinuousControl _owner;
        private readonly Label _label = new Label();
        private readonly Timer _fadeTimer = new Timer();
        private int _ticks;

        public PopupValue(TeltaNexContinuousControl owner, PointF popupLocation)
        {
            _owner = owner;
            PopupLocation = popupLocation;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            BackColor = SystemColors.Info;
            _label.AutoSize = true;
            _label.Location = new Point(2, 2);
            Controls.Add(_label);
            _fadeTimer.Interval = 50;
            _fadeTimer.Tick += FadeTimer_Tick;
        }

        /// <summary>Where the popup stands, as a fraction of the owner's width and height.</summary>
        public PointF PopupLocation { get; set; }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>Refreshes the text from the owner's primary state variable and moves the popup.</summary>
        public void UpdateValue()
        {
            StateVariable sv = _owner.GetPrimarySV();
            _label.Text = sv == null ? "" : sv.GetUnitString(_owner.GetSVUnits(sv), _owner.Format, _owner.DisplayUnits);
            ClientSize = new Size(_label.PreferredWidth + 4, _label.PreferredHeight + 4);
            Location = _owner.PointToScreen(new Point((int)(_owner.Width * PopupLocation.X), (int)(_owner.Height * PopupLocation.Y)));
        }

        /// <summary>Shows the popup at full opacity, stopping any fade under way.</summary>
        public new void Show()
        {
            _fadeTimer.Stop();
            Opacity = 1.0;
            base.Show();
        }

        /// <summary>Keeps the popup a moment, then fades it out and hides it.</summary>
        public void FadeOut()
        {
            _ticks = 0;
            _fadeTimer.Start();
        }

        private void FadeTimer_Tick(object sender, System.EventArgs e)
        {
            _ticks++;
            if (_ticks <= HoldTicks)
            {
                return;
            }
            if (Opacity > 0.1)
            {
                Opacity -= 0.1;
            }
            else
            {
                _fadeTimer.Stop();
                Hide();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _fadeTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
