using System.Windows.Controls;

namespace PMComponents.Views
{
	/// <summary>
	/// Interaction logic for PMNavigationBar.xaml
	/// </summary>
	public partial class PMNavigationBarView : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PMNavigationBarView"/> class.
		/// </summary>
		public PMNavigationBarView()
		{
			// This bar has no code-behind logic; all of its content comes from the XAML.
			InitializeComponent();
		}
	}
}
