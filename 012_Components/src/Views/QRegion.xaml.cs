using System.Windows;
using System.Windows.Controls;

namespace Components.Views
{
    /// <summary>
    /// This is a UserControl that can be templated with any Content.
    /// </summary>
    public partial class QRegion
    {
        /// <summary>
        /// Defaults Constructor
        /// </summary>
        public QRegion()
        {
            // Loads the XAML, which names this control "Region" and gives it no fixed content.
            InitializeComponent();
        }
    }
}
