using System.Windows;
using System.Windows.Controls;

namespace Components.Views
{
    /// <summary>
    /// This is a UserControl that can be templated with any Content.
    /// </summary>
    public partial class QLogicRegion
    {
        /// <summary>
        /// Defaults Constructor
        /// </summary>
        public QLogicRegion()
        {
            // Loads the XAML, which names this control "RegionSystemHealth" and gives it no fixed
            // content.
            InitializeComponent();
        }
    }
}
