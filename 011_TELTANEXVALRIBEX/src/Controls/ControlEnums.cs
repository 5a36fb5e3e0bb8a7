namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.ComponentModel;

    /// <summary>Which kinds of state variable a control can show (combinable).</summary>
    [Flags]
    public enum eControlCompatibility
    {
        None = 0,
        ReadOnly = 1,
        Numeric = 2,
        Text = 4,
        AllNumbers = ReadOnly | Numeric,
        ALL = ReadOnly | Numeric | Text
    }

    /// <summary>How a control stands to its state variables.</summary>
    public enum ControlAttachMode
    {
        None,
        Unattached,
        NotAttached,
        Attached,
        Detached,
        Partial,
        Bound,
        Unbound,
        NotConnected,
        InError,
        Permanent,
        RemoteLocal,
        ControlRole,
        DevStudio
    }

    /// <summary>What a control saved in place of a custom control does with it.</summary>
    public enum ControlConvertCustom
    {
        ControlNoActionTaken,
        Skip,
        Custom
    }

    /// <summary>How a region's vertices are being edited.</summary>
    public enum VertexOperation
    {
        NONE,
        ADD,
        DELETE,
        None = NONE,
        Insert = ADD,
        Delete = DELETE
    }

    public enum fPaintStyle
    {
        SolidBrush,
        GradientBrush
    }

    public enum channelStyle
    {
        Flat,
        Beveled,
        Perspective
    }

    /// <summary>How the bump (nudge) controls of a fader or pot change its value.</summary>
    public enum BumpInterface
    {
        Percent,
        Position,
        Value,
        Bump,
        Step,
        Buttons,
        UpDown,
        LeftRight,
        SpinnerRight
    }

    public enum BumpLocation
    {
        None,
        Above,
        Below,
        Left,
        Right,
        Center
    }

    public enum BumpLocationV
    {
        None,
        Left,
        Right,
        Center
    }

    public enum PotBumpLocation
    {
        None,
        Above,
        Below,
        Left,
        Right
    }

    public enum MeterOrientation
    {
        Bottom_to_Top,
        Top_to_Bottom,
        Left_to_Right,
        Right_to_Left
    }

    /// <summary>Which side of a meter its scale is drawn on.</summary>
    public enum ScaleLoc
    {
        LEFT_OR_TOP,
        RIGHT_OR_BOTTOM
    }

    public enum SliderOrientation
    {
        Vertical,
        Horizontal
    }

    /// <summary>How a control's scale ticks are chosen.</summary>
    public enum CustomScaleMode
    {
        None,
        Default,
        RealValues,
        Arbitrary
    }

    /// <summary>How the ring of a rotary encoder shows its value.</summary>
    public enum EncoderMode
    {
        NONE,
        CLOCKWISE,
        COUNTER_CLOCKWISE,
        CENTER_OUT,
        CENTER_SPREAD,
        SINGLE_DOT,
        BINARY,
        LCR_DEPTH
    }

    /// <summary>Where a fader reacts to the mouse.</summary>
    public enum FaderHotSpot
    {
        FaderCap,
        EntireSlider
    }

    public enum MVSArrowDir
    {
        POINT_LEFT,
        POINT_RIGHT
    }

    /// <summary>Which value a multi-value fader shows for its state variables.</summary>
    public enum InboundMode
    {
        Primary,
        Average
    }

    public enum TickLoc
    {
        LeftSide,
        RightSide,
        BothSides
    }

    public enum TickLocV
    {
        LeftSide,
        RightSide,
        BothSides
    }

    public enum RadBtnAlignment
    {
        VERTICAL,
        HORIZONTAL
    }

    public enum RadBtnNubStyle
    {
        NORMAL,
        FANCY_BLUE,
        FANCY_GREEN,
        FANCY_ORANGE,
        FANCY_PURPLE,
        FANCY_RED,
        FANCY_YELLOW
    }

    public enum CheckBoxStyle
    {
        NORMAL,
        FLAT,
        FANCY_BLUE,
        FANCY_GREEN,
        FANCY_ORANGE,
        FANCY_PURPLE,
        FANCY_RED,
        FANCY_YELLOW
    }

    /// <summary>When an on/off button acts.</summary>
    public enum OnOffAction
    {
        OnDown,
        OnUp,
        OnClick
    }

    public enum ScrollSpeed
    {
        Slow,
        Medium,
        Fast
    }

    /// <summary>Which address a parameter grid row shows.</summary>
    public enum AddressMode
    {
        REGULAR_ADDRESS,
        CHANNEL_ACTIVE_ADDRESS
    }

    /// <summary>Property grid order of a state indication's image, label and colour settings.</summary>
    public enum ComplexPropertyOrder
    {
        Image,
        LabelText,
        LabelColor,
        BackingColor,
        ImageLocation
    }

    /// <summary>The kind of widget the mixed-state popup makes for each parameter.</summary>
    public enum PreferredControl
    {
        FADER,
        METER,
        TEXTBOX,
        COMBO,
        SPINNER,
        ON_OFF,
        MULTI_BUTTON,
        LED,
        COLORLED
    }
}
