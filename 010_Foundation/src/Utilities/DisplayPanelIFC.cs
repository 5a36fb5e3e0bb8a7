/*
 * Defines where a form lives (none, floating or docked) and contracts for showing, floating,
 * docking and activating panels.
 */
namespace Utilities
{
	public enum FormStates : byte
	{
		None = 0,
		Floating = 1,
		Docked = 2
	}

	public interface IDisplayMasterPanel
	{
		bool ActivatePanel(string panelName);
	}

	public interface IDisplayPanel
	{
		void DisplayPanel(FormProxy formToDisplay);
		/// <summary>
		/// Callers that omit isConvertiblePanel pass false.
		/// </summary>
		void DisplayPanel(FormId formToDisplay, bool isConvertiblePanel = false);
		void Float(FormId formToDisplay, Foundation.FormTypes formtype);
		void Dock(FormId formToDisplay, Foundation.FormTypes formtype);
		void ApplicationWindowFocus();
	}
}
