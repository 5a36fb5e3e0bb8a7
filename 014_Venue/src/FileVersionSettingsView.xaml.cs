using System.Windows.Controls;

namespace Venue
{
    /// <summary>
    /// Interaction logic for FileVersionSettingsView.xaml
    /// </summary>
    public partial class FileVersionSettingsView : UserControl
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public FileVersionSettingsView()
        {
        }
    }
}
