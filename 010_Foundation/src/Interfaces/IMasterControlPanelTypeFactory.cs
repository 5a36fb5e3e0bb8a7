/*
 * Factory with a single method that returns an IMasterControlPanelType.
 */
namespace Foundation.Interfaces
{
    public interface IMasterControlPanelTypeFactory
    {
        IMasterControlPanelType CreateMasterControlPanelType();
    }
}
