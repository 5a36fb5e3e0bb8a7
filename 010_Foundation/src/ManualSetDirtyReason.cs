/*
 * Reasons a manual dirty mark can carry, numbered 0 to 10; NotSet is 6, so the default value is
 * SaveVenueFile.
 */
namespace Foundation
{
	public enum ManualSetDirtyReason
	{
        SaveVenueFile,
        VenueConfigChanged,
        DeviceConfigChanged,
        UserInformationChanged,
        ApplicationToolsChanged,
        RoutingChanged,
        NotSet,
        ManuallyAdded,
        TemplateDrop,
        WsUserSettingChanged,
        RackOrSpeakerBuilder,
	}
}
