using Utilities;

namespace Foundation.Interfaces
{
	/// <summary>
	/// Maps custom control panel names to form ids and back.
	/// </summary>
	public interface IProvideCCPData
	{
		FormId PanelIdFromName(string panelName);
		string PanelNameFromId(FormId panelId);

		//Returns the names of all custom control panel objects
		string[] GetCustomPanelNames();
	}
}
