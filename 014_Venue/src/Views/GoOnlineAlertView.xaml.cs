using System.Windows;

namespace Venue.Views
{
    /// <summary>
    /// Interaction logic for GoOnlineAlertView.xaml
    /// </summary>
    public partial class GoOnlineAlertView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GoOnlineAlertView()
        {

        }
    }
}
