using System.Windows;
using System.Windows.Controls;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for AddressRacksView.xaml
    /// </summary>
    public partial class AddressRacksView : Window
    {
        public AddressRacksView()
        {
            InitializeComponent();
        }
    }
}
