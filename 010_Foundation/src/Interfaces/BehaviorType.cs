namespace Foundation.Interfaces
{
    public enum BehaviorType
    {
        FilterSelfOrAnyChild,
        IDCreationNewGuid,
        DisplayNodeAddress,
        IDCreationIQNetDeviceAddress,
        DisplayModelName,
        IDCreationSVAddress,
        FilterSelf,
        FilterAtLeastOneChild,
        FSVPath,
        FSVPathSoundwebLondonPresetGroup,
        FSVPathSoundwebLondonPresetColumn,
        FSVPathCrownPresetGroup,
        FSVPathCrownPreset,
        IDCreationKey,
    }
}
