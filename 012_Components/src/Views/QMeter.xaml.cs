using System.Windows;
using System.Windows.Controls;

namespace Components.Views
{
    /// <summary>
    /// Interaction logic for QMeter.xaml
    /// </summary>
    public partial class QMeterView
    {
        /// <summary>
        /// Defaults Constructor
        /// </summary>
        public QMeterView()
        {
            // Loads the XAML, which names this control "Meter" and gives it no fixed content.
            InitializeComponent();
        }    
    }
}
