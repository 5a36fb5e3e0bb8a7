using System.Windows;
using System.Windows.Controls;
using Venue.ViewModels;

namespace Venue
{
    /// <summary>
    /// Interaction logic for RoomColorSettingsView.xaml
    /// </summary>
    public partial class RoomColorSettingsView : UserControl
    {
        /// <summary>
        /// ctor
        /// </summary>
        public RoomColorSettingsView()
        {
            InitializeComponent();
        }
    }
}
