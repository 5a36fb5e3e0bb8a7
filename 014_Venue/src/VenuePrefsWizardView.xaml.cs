using System.Windows.Controls;

namespace Venue
{
    /// <summary>
    /// The venue options dialog: the page buttons and the page shown.
    /// </summary>
    public partial class VenuePrefsWizardView : UserControl
    {
        public VenuePrefsWizardView()
        {
            InitializeComponent();
        }
    }
}
