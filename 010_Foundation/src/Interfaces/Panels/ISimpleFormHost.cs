using System.Drawing;
using Utilities;

namespace Foundation.Interfaces.Panels
{
	/// <summary>
	/// Defines the <see cref="ISimpleFormHost" />
	/// </summary>
	public interface ISimpleFormHost
	{
		#region Methods
		/// <summary>
		/// The HostForm
		/// </summary>
		/// <param name="formProxy">The <see cref="FormProxy"/></param>
		void HostForm(FormProxy formProxy);

		/// <summary>
		/// The HostForm
		/// </summary>
		/// <param name="formState">The <see cref="FormState"/></param>
		void HostForm(FormState formState);

		/// <summary>
		/// The HostForm
		/// </summary>
		/// <param name="formToDisplay">The <see cref="FormId"/></param>
		/// <param name="isConvertiblePanel">The <see cref="bool"/></param>
		/// <param name="startLocation">The <see cref="Point?"/></param>
		void HostForm(FormId formToDisplay, bool isConvertiblePanel = false, Point? startLocation = null);

    
		/// <summary>
		/// Shows a custom panel through the window manager instead of hosting it directly.
		/// </summary>
		void DisplayCustomPanelFromSaWindowManager(FormId formToDisplay, bool isConvertiblePanel = false);
		#endregion Methods
	}
}
