using System.Windows.Controls;

namespace Venue.Views
{
    /// <summary>
    /// Interaction  logic  for GeneralVenueOptionsView.xaml
    /// </summary>
    public partial class GeneralVenueOptionsView : UserControl
    {
        public GeneralVenueOptionsView()
        {
        }
    }
}
