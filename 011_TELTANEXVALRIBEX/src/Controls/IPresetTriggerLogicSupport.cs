namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>A control that recalls presets by a logic rule.</summary>
    public interface IPresetTriggerLogicSupport
    {
        LogicStatement Statement { get; set; }
    }
}
