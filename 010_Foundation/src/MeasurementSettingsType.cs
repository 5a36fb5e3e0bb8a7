/*
 * Two kinds of measurement setting: platform type (0) and network discovery (1).
 */
namespace Foundation
{
    public enum MeasurementSettingsType
    {
        PlatformType,		
        NetworkDiscovery
    }
}
