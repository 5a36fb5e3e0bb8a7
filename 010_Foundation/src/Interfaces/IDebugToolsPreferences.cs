/*
 * Holds one preference: whether the utilities menu is displayed.
 */
namespace Foundation.Interfaces
{
    public interface IDebugToolsPreferences
	{
		bool DisplayUtilitiesMenu {get; set;}
	}
}
