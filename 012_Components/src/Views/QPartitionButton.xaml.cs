using System.Windows;
using System.Windows.Controls;

namespace Components.Views
{
    /// <summary>
    /// This is a UserControl that can be templated with any Content.
    /// </summary>
    public partial class QPartitionButton
    {
        /// <summary>
        /// Defaults Constructor
        /// </summary>
        public QPartitionButton()
        {
            // Loads the XAML, which names this control "PartitionButton" and gives it no fixed
            // content.
            InitializeComponent();
        }
    }
}
