/*
 * Shows a WPF device browser inside a Windows Forms window, sharing one list of CrownNode items
 * with that control.
 */
using TELTANEX.VALRIBEX.Storage;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GalveVio
{
	public partial class DeviceBrowserForm : Form
	{
		public DeviceBrowserForm(IEnumerable<Node> n)
		{
			Nodes = new List<CrownNode>();
			foreach (Node node in n)
			{
				// The direct cast throws InvalidCastException for any node that is not a
				// CrownNode.
				Nodes.Add((CrownNode)node);
			}

			deviceViewer = new DeviceBrowserControl(Nodes);

			InitializeComponent();

			// The designer code sets Child to null, so the control is attached only after
			// InitializeComponent.
			elementHost1.Child = deviceViewer;
		}

		public List<CrownNode> Nodes { get; set; }
	}
}
