using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace TELTANEX.VALRIBEX.Controls
{
	/// <summary>
	/// Designer for TeltaNexPanelLink that stops the control being moved or resized on the design
	/// surface while its TeltaNexLocked flag is set.
	/// </summary>
	public class TeltaNexLinkLabelDesigner : ControlDesigner
	{
		private TeltaNexPanelLink _designerCtrl;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			_designerCtrl = component as TeltaNexPanelLink;
		}

		public override SelectionRules SelectionRules
		{
			get
			{
				// A null _designerCtrl means the component was not a TeltaNexPanelLink, so the base
				// rules apply unchanged.
				if (_designerCtrl != null && _designerCtrl.TeltaNexLocked)
					return SelectionRules.Locked;

				return base.SelectionRules;
			}
		}
	}
}
