namespace Foundation.Interfaces
{
    /// <summary>
    /// Stored by name; each value is the BehaviorType of the behavior it selects.
    /// </summary>
    public enum FSVPathLabelBehaviorType
    {
        CrownPresetRecallRangeIndicator = BehaviorType.FSVPathCrownPresetGroup,
        CrownRecallPreset = BehaviorType.FSVPathCrownPreset,
        None = BehaviorType.FSVPath,
        UsePathFromActive = BehaviorType.FSVPath,
    }
}
