namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>One tick of a custom scale: its position in the control's range and its label.</summary>
    public class TickData
    {
        public bool major;
        public double position;
        public string label;
    }

    /// <summary>One entry of a list or combo control: the text shown and the value it stands for.</summary>
    public class DiscreteItem
    {
        public DiscreteItem()
        {
        }

        public DiscreteItem(string label, string value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; set; }

        public string Value { get; set; }
    }
}
