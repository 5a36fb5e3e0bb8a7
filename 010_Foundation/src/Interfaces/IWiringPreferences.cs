/*
 * Four read-write boolean wiring options, each exposed as a get/set property.
 */
namespace Foundation.Interfaces
{
    public interface IWiringPreferences
    {
        bool NoDiagonals { get; set; }
        bool DynamicMetersHidden { get; set; }
        bool SuppressSubConfigurationWarningDialog { get; set; }
        bool ShowLogicRunOrder { get; set; }
    }
}
