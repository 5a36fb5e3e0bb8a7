using System.Windows;
using System.Windows.Controls;

namespace Components.Views
{
    /// <summary>
    /// This is a UserControl that can be templated with any Content.
    /// </summary>
    public partial class QSurfaceControlView
    {
        /// <summary>
        /// Defaults Constructor
        /// </summary>
        public QSurfaceControlView()
        {
            // Loads the XAML, which names this control "QSurfaceControl" and gives it a canvas
            // named "SurfaceControlCanvas".
            InitializeComponent();
        }
    }
}
