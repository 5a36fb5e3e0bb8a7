/*
 * A WPF user control that keeps the node list it is given, assigned before its XAML content is
 * built.
 */
using TELTANEX.VALRIBEX.Storage;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GalveVio
{
	public partial class DeviceBrowserControl : UserControl
	{
		public DeviceBrowserControl(List<CrownNode> n)
		{
			Nodes = n;
			InitializeComponent();
		}

		public List<CrownNode> Nodes { get; set; }
	}
}
