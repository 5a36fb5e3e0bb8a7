using System.Windows.Controls;

namespace Venue
{
    /// <summary>
    /// The time zone page of the venue options: the zone and the daylight saving rule.
    /// </summary>
    public partial class TimeZoneSettingsView : UserControl
    {
        public TimeZoneSettingsView()
        {
            InitializeComponent();
        }
    }
}
