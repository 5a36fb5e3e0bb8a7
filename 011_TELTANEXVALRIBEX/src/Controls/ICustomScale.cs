namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>A control whose scale ticks can be replaced by a custom set.</summary>
    public interface ICustomScale
    {
        CustomScaleMode ScaleMode { get; set; }

        TickData[] TickData { get; set; }

        /// <summary>The ticks the control draws when no custom scale is set.</summary>
        TickData[] DefaultTickData { get; }

        /// <summary>The bottom and top of the control's range as text in its units.</summary>
        string SVMin { get; }

        string SVMax { get; }
    }
}
