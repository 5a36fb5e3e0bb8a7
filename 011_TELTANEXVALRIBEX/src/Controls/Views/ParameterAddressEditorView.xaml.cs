using System.Windows;

namespace TELTANEX.VALRIBEX.Controls.Views
{
    public partial class ParameterAddressEditorView : Window
    {
        public ParameterAddressEditorView()
        {
            InitializeComponent();
        }
    }
}
