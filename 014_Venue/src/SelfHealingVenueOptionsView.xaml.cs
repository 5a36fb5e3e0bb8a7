using System.Windows.Controls;

namespace Venue
{
    /// <summary>
    /// Interaction logic  for SelfHealingVenueOptionsView.xaml
    /// </summary>
    public partial class SelfHealingVenueOptionsView : UserControl
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public SelfHealingVenueOptionsView()
        {
        }
    }
}
