
/*
 * Measurement network settings view model that can be forced into a dirty state through
 * SetForcedIsDirty.
 */
namespace Foundation.Interfaces
{
    public interface IMeasurementNetworkSettingsViewModel : IHaveMeasurementChange
    {
        void SetForcedIsDirty();
    }
}
