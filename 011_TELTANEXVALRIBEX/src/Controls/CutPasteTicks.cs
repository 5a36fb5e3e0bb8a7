namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// The custom scale of a continuous control as carried by copy and paste: the scale mode and
    /// a copy of its ticks, so the pasted control does not share the source's tick array.
    /// </summary>
    public class CutPasteTicks
    {
        public CutPasteTicks(CustomScaleMode mode, TickData[] ticks)
        {
            Mode = mode;
            Ticks = new TickData[ticks.Length];
            for (int i = 0; i < ticks.Length; i++)
            {
                Ticks[i] = new TickData { major = ticks[i].major, position = ticks[i].position, label = ticks[i].label };
            }
        }

        public CustomScaleMode Mode { get; private set; }

        public TickData[] Ticks { get; private set; }
    }
}
