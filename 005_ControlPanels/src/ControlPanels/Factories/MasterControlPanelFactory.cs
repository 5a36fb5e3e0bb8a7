using Foundation.Interfaces;

namespace ControlPanels.Factories
{
    /// <summary>
    /// Creates the description of a new, not yet filled in, master control panel type.
    /// </summary>
    public class MasterControlPanelFactory : IMasterControlPanelTypeFactory
    {
        public IMasterControlPanelType CreateMasterControlPanelType()
        {
            return new MasterControlPanelType();
        }
    }
}
