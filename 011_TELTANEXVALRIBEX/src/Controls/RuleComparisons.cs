namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A comparison of a state variable's value against a rule's threshold.
    /// </summary>
    public delegate bool Operator(double value, double threshold);

    /// <summary>
    /// The comparisons a logic rule's condition can name; the rule engine wraps each in an Operator.
    /// </summary>
    public class Comparisions
    {
        public bool GreaterThan(double value, double threshold) { return value > threshold; }
        public bool LessThan(double value, double threshold) { return value < threshold; }
        public bool GreaterThanOrEqualTo(double value, double threshold) { return value >= threshold; }
        public bool LessThanOrEqualTo(double value, double threshold) { return value <= threshold; }
        public bool EqualTo(double value, double threshold) { return value == threshold; }
        public bool NotEqualTo(double value, double threshold) { return value != threshold; }
    }

    /// <summary>
    /// What a logic rule does when it fires. The stored text is the display name with its spaces
    /// removed, and the first three follow the order of the rule wizard's action list.
    /// </summary>
    public enum ActionEvents
    {
        PanelPreset,
        DevicePreset,
        VenuePreset,
        StopAudio,
    }
}
