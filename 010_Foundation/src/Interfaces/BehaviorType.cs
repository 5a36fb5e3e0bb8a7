namespace Foundation.Interfaces
{
    /// <summary>
    /// Every behavior of the store. The typed enums (FilterBehaviorType, IDCreationBehaviorType,
    /// ExplorerDisplayNameBehaviorType, FSVPathLabelBehaviorType) take their values from here.
    /// </summary>
    public enum BehaviorType
    {
        FilterSelfOrAnyChild = 0,
        IDCreationNewGuid = 1,
        IDCreationIQNetDeviceAddress = 2,
        DisplayNodeAddress = 3,
        DisplayModelName = 4,
        IDCreationSVAddress = 5,
        FilterSelf = 6,
        FilterAtLeastOneChild = 7,
        FSVPath = 8,
        FSVPathSoundwebLondonPresetGroup = 9,
        FSVPathSoundwebLondonPresetColumn = 10,
        FSVPathCrownPresetGroup = 11,
        FSVPathCrownPreset = 12,
        IDCreationKey = 13,
    }
}
