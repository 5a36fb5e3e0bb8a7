using System.Windows;
using System.Windows.Controls;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for AddressRacksView.xaml
    /// </summary>
    public partial class AddressRacksView : Window
    {
        /// <summary>
        /// Without InitializeComponent the XAML spinners and labels are never built here.
        /// </summary>
        public AddressRacksView()
        {
        }
    }
}
