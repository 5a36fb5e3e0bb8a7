using System.ComponentModel.Design;
using System.Drawing;
using TELTANEX.VALRIBEX.Components.Interfaces;

namespace TELTANEX.VALRIBEX.Components.Services
{
	/// <summary>
	/// The designer's menu command service: commands and verbs as the framework keeps them, and the
	/// designer's context menu shown by the panel that owns the menu.
	/// </summary>
	public class MenuCommandService : System.ComponentModel.Design.MenuCommandService
	{
		private readonly ISupportMenu _menuOwner;

		public MenuCommandService(IDesignerHost host, ISupportMenu menuOwner) : base(host)
		{
			_menuOwner = menuOwner;
		}

		/// <summary>
		/// The designer gives the point on the screen; the panel takes it on its form.
		/// </summary>
		public override void ShowContextMenu(CommandID menuID, int x, int y)
		{
			Point onForm = _menuOwner.MenuForm != null ? _menuOwner.MenuForm.PointToClient(new Point(x, y)) : new Point(x, y);
			_menuOwner.ShowMenu(onForm);
		}
	}
}
