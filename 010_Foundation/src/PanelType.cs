/*
 * Panel kinds 0 to 7; CustomPanel and MasterPanel are values distinct from Custom and Master.
 */
namespace Foundation
{
	public enum PanelType
	{
        Custom,
        Master,
        Device,
        Object,
        Room,
        MasterControlPanel,
        CustomPanel,
        MasterPanel,
	}
}
