using System.Windows;

namespace Venue.Views
{
    /// <summary>
    /// Interaction logic for ChangeHiQnetAdapterView.xaml
    /// </summary>
    public partial class ChangeHiQnetAdapterView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ChangeHiQnetAdapterView()
        {

        }
    }
}
