using System.Windows;
using System.Windows.Controls;

namespace Components.Views
{
    /// <summary>
    /// This is a UserControl that can be templated with any Content.
    /// </summary>
    public partial class QLabel
    {
        public QLabel()
        {
            // Loads the XAML, which names this control "Label" and gives it no content of its own.
            InitializeComponent();
        }
    }
}
