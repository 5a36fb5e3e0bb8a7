/*
 * Code-behind that only loads the AVB health panel's XAML layout.
 */
using System.Windows.Controls;

namespace TELTANEX.VALRIBEX.Storage.AVB
{
    public partial class EthernetAVBHealthPanelView : UserControl
    {
        public EthernetAVBHealthPanelView()
        {
            InitializeComponent();
        }
    }
}
