/*
 * Holds custom panel designer preferences: a System.Drawing grid size, flags for showing the grid,
 * snapping to it and snap lines, three warning toggles, and a control transparency switch.
 */
using System.Drawing;

namespace Foundation.Interfaces
{
	// for data model
	public interface ICustomControlPanelPreferences
	{
		Size CustomPanel_GridSize { get; set; }
		bool CustomPanel_ShowGrid { get; set; }
		bool CustomPanel_SnapToGrid { get; set; }
		bool CustomPanel_SnapLines { get; set; }
		bool ShowCustomPanelPresetWarning { get; set; }
		bool ShowDPIWarning { get; set; }
		bool ShowPropagateToPanelWarning { get; set; }
		bool EnableControlTransparency { get; set; }
	}
}
