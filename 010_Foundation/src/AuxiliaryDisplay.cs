/*
 * Auxiliary display targets and states, numbered from zero in declaration order, so VenueMenu is
 * the default value.
 */
namespace Foundation
{
    public enum AuxiliaryDisplay
    {
        VenueMenu,
        SpaceMenu,
        AVMenu,
        CCPDesigner,
        Venue,
        PresetConfiguration,
        CustomPanelDesigner,
        AccessControl,
        False,
        Main,
        On,
        DeviceType,
        Snapshot,
        Hide,
        ResourceMonitor,
        AtmosphereDdp,
        Off,
    }
}
