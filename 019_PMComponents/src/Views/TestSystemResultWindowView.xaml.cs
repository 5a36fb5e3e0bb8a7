/*
 * View for the results of a system test, with a button that empties the circuit test report.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Storage;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for TestSystemResultWindowView.xaml
    /// </summary>
    public partial class TestSystemResultWindowView : UserControl
    {
        public TestSystemResultWindowView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clears the static CircuitTestReport on TestReportViewModel, so every user of that shared
        /// report sees it emptied.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            TestReportViewModel.CircuitTestReport.Clear();
        }
    }
}
