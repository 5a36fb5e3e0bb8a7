namespace Foundation.Interfaces
{
    public enum FSVPathLabelBehaviorType
    {
        CrownPresetRecallRangeIndicator,
        CrownRecallPreset,
        None,
        UsePathFromActive,
    }
}
