using System.Windows.Controls;

namespace Venue.Views
{
    /// <summary>
    /// Interaction logic  for AudioVenueOptionsView.xaml
    /// </summary>
    public partial class AudioVenueOptionsView : UserControl
    {
        public AudioVenueOptionsView()
        {
        }
    }
}
