namespace TELTANEX.VALRIBEX.Graphs
{
    /// <summary>How the area under a parametric curve is filled.</summary>
    public enum CurveFillStyle
    {
        ZERO_FILL,
        BANDPASS_FILL,
        UPPER
    }

    /// <summary>When the nubs of a curve are drawn.</summary>
    public enum NubDrawWhen
    {
        ACTIVE,
        SELECTED,
        ALWAYS,
        FirstSelectedCurveOnly,
        OnMouseInOut
    }

    /// <summary>Which nubs of a curve are drawn.</summary>
    public enum NubDrawWhich
    {
        ALL
    }

    /// <summary>The shape of a nub.</summary>
    public enum NubDrawStyle
    {
        CIRCLE,
        SQUARE,
        POINTER
    }

    /// <summary>Which channels of a graph are shown.</summary>
    public enum ChannelVisibility
    {
        ALL_VISIBLE,
        SINGLE_VISIBLE
    }

    /// <summary>What the mouse is dragging on a graph.</summary>
    public enum GraphDragType
    {
        NONE,
        CURVE,
        BLOCK
    }

    /// <summary>How curve colours are picked from the colour array.</summary>
    public enum CurveColorScheme
    {
        BY_INDEX,
        BY_BAND,
        BY_CHANNEL,
        Monochrome
    }

    /// <summary>The kind of curve a control block is attached to.</summary>
    public enum BlockType
    {
        PEQ_CURVE,
        MEQ_CURVE,
        LOWPASS_CROSSOVER,
        HIGHPASS_CROSSOVER,
        DEESSER_CURVE,
        FIR_LOWPASS_CURVE,
        FIR_HIGHPASS_CURVE
    }

    /// <summary>The family of a filter type, which decides what its block shows.</summary>
    public enum FilterGenus
    {
        PARAMETRIC,
        NOTCH,
        VARIABLE_Q,
        SHELF,
        PASS,
        DEESSER,
        MEQ
    }
}
